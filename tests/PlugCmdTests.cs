using DalleRex.PlugIn;
using Xunit;

namespace DalleRex.Tests
{
	public class PlugCmdTests
	{
		[Fact]
		public void CommandIsComparedInLowerCaseAndCloneKeepsArguments()
		{
			PlugCmd cmd = new PlugCmd(null, "Host", "ShowError", 5);
			PlugCmd clone = cmd.Clone();
			Assert.Equal("showerror", clone.Cmd);
			Assert.Equal("Host", clone.TargetID);
			Assert.Equal(5, clone.ArgIn);
		}
	}
}
