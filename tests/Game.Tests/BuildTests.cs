/*
 * Boots the game to its login window, types a name into its first field and checks the text shows,
 * then taps register and waits up to two seconds for the window to close.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class BuildTests
	{
		[Fact]
		public void LoginScreenTakesTapsAndTyping()
		{
			Play.Boot();
			Assert.Contains("\"REGISTER\"", Play.Screen);
			Assert.Contains("style=login_window", Play.Screen);

			// The name field is the first field of the login window.
			string field = Play.Screen.Split('\n')[Play.Screen.Split('\n').ToList().FindIndex(l => l.Contains("style=login_window")) + 1];
			// Trimmed, the line names the field as the screen listing shows it, so the tap lands
			// there and the typing goes into it.
			Play.TapOn(field.Trim());
			Play.Type("name1");
			Assert.Contains("\"name1\"", Play.Screen);

			Play.TapOn("\"REGISTER\"");
			Assert.True(Play.Until(() => !Play.Screen.Contains("style=login_window"), 2));
		}
	}
}
