/*
 * Moves a library item from the slash-separated path in the CurrentLocation attribute to the one
 * in NewLocation, acting as an internal system user given full control. The report argument is not
 * used; the result is whatever the library provider's move returns, or false when either attribute
 * is absent.
 */
using System;
using System.ComponentModel.Composition;
using Applications.Web.Library;
using Framework.Interfaces.Security;
using Framework.Web.Types.Authorization;
using ValreNex.Business.Analytics;
using Reporting.ReportUpgrade;

namespace Reporting.UpgradeInstructions
{
	[Export(typeof (IReportUpgradeInstruction))]
	public class MoveLibraryItemInstruction : ReportUpgradeInstructionBase
	{
		/// <summary>
		/// Upgrades the specified report.
		/// </summary>
		/// <param name="report">The report to upgrade.</param>
		/// <returns>whether upgrade was performed</returns>
		public override bool UpgradeReport(IReportManagementObject report)
		{
			var identity = PmeIdentity.FromInternalUser(
				"f4ff1a25-3c4d-42b7-9b11-f5d795ddb622",
				"ION_E_SYSTEM");
	        var authorization = new UserAuthorization
		    {
				UserIdentity = new UserIdentity(identity),
				Role = AccessLevel.FullControl.ToString()
			};

	        // The web user is resolved from the full-control authorization built above and is the
	        // one the move runs as.
	        var webUser = AuthorizationSupport.AuthorizationProvider.GetWebUser(
		        AuthorizationSupport.IdentityId(authorization), true).AuthorizedUser;
			
			var libraryProvider = new WebLibraryProvider();

			var currentLocation = InstructionElement.Attribute("CurrentLocation")?.Value;
			var newLocation = InstructionElement.Attribute("NewLocation")?.Value;

			if(currentLocation == null || newLocation == null)
			{
				return false;
			}
			// Paths are split on '/' with empty parts dropped, so '/Reports//Energy/' becomes the
			// segments Reports and Energy.
			return libraryProvider.MoveLibraryItem(
				webUser,
				currentLocation.Split(new []{'/'}, StringSplitOptions.RemoveEmptyEntries),
				newLocation.Split(new [] { '/' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public override string Name => "MoveLibraryItemInstruction";
	}
}
