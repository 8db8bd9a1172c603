using ValreNex.Business.Analytics;
using Xunit;
using static Reporting.UpgradeInstructions.Tests.Upgrade;

namespace Reporting.UpgradeInstructions.Tests
{
    /// <summary>
    /// One test a job: each instruction as the upgrade tool runs it.
    /// </summary>
    public class InstructionTests
    {
        [Fact]
        public void RenameReportSetsTheDisplayNameOfEachSavedReport()
        {
            var instruction = Instruction("<Instruction Name='RenameReportInstruction' NewReportName='Efficiency Rate Report' />");
            EEMRSReport first = Report(1), second = Report(1);

            Assert.True(instruction.UpgradeReport(first));
            Assert.True(instruction.UpgradeReport(second));
            Assert.False(instruction.UpgradeReport(Folder("Rates")));
            Assert.Equal("Efficiency Rate Report", first.DisplayName);
            Assert.Equal("Efficiency Rate Report", second.DisplayName);
        }
    }
}
