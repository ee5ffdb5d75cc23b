/*
 * Walks HelpForm's tutorial with its buttons, reading whichever of its two text boxes is visible:
 * button2 moves forward, button1 back, and button4 returns from the final CAUTION page to the
 * start.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EditBellalorTrainer.Tests
{
	public class HelpFormTests
	{
		static void click(Form form, string name)
		{
			((Button)form.Controls.Find(name, false)[0]).PerformClick();
		}

		static string shownText(Form form)
		{
			TextBox box1 = (TextBox)form.Controls.Find("textBox1", false)[0];
			TextBox box2 = (TextBox)form.Controls.Find("textBox2", false)[0];
			return box1.Visible ? box1.Text : box2.Text;
		}

		[Fact]
		public void buttonsWalkThroughFourStepsAndBack()
		{
			// gStep is static and so outlives any one form; setting it to 1 before construction
			// gives the starting page this test expects.
			typeof(HelpForm).GetField("gStep", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
			using (HelpForm form = new HelpForm())
			{
				form.Show();
				Assert.StartsWith("The following tutorial", shownText(form));
				click(form, "button2");
				Assert.StartsWith("Step 2.", shownText(form));
				click(form, "button2");
				Assert.StartsWith("Step 3.", shownText(form));
				click(form, "button1");
				Assert.StartsWith("Step 2.", shownText(form));
				click(form, "button2");
				click(form, "button2");
				Assert.StartsWith("CAUTION", shownText(form));
				Assert.True(form.Controls.Find("button3", false)[0].Visible);
				click(form, "button4");
				Assert.StartsWith("The following tutorial", shownText(form));
			}
		}
	}
}
