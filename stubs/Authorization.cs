// Stand-in for the sign-in service (Framework.Interfaces.Security, Framework.Web.Types.Authorization): no
// sign-in happens here; it hands back a web user for the identity it is given.
using Framework.Interfaces.Security;

namespace Framework.Interfaces.Security
{
    public class PmeIdentity
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public static PmeIdentity FromInternalUser(string id, string name)
        {
            return new PmeIdentity { Id = id, Name = name };
        }
    }
}

namespace Framework.Web.Types.Authorization
{
    public enum AccessLevel
    {
        None,
        ReadOnly,
        FullControl
    }

    public class UserIdentity
    {
        public UserIdentity(PmeIdentity identity)
        {
            Identity = identity;
        }

        public PmeIdentity Identity { get; }
    }

    public class UserAuthorization
    {
        public UserIdentity UserIdentity { get; set; }

        public string Role { get; set; }
    }

    public class WebUser
    {
        public string IdentityId { get; set; }
    }

    public class WebUserAuthorization
    {
        public WebUser AuthorizedUser { get; set; }
    }

    public class AuthorizationProvider
    {
        public WebUserAuthorization GetWebUser(string identityId, bool createIfMissing)
        {
            return new WebUserAuthorization { AuthorizedUser = new WebUser { IdentityId = identityId } };
        }
    }

    public static class AuthorizationSupport
    {
        public static AuthorizationProvider AuthorizationProvider { get; } = new AuthorizationProvider();

        public static string IdentityId(UserAuthorization authorization)
        {
            return authorization.UserIdentity.Identity.Id;
        }
    }
}
