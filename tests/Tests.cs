/*
 * Checks that MainForm falls back to defaults on a corrupt settings file, stays hidden until
 * signalled, and that clicking its second control saves LastText for a new form.
 */
using System.Threading;
using System.Windows.Forms;

namespace PvzPrint {
  static class Tests {
    static int Main() {
      int failed = 0;
      // An unreadable settings file, so Scale should stay at its default of 1.
      System.IO.File.WriteAllText(MainForm.SettingsPath, "x");
      var show = new AutoResetEvent(false);
      var form = new MainForm(show, true);
      form.Show();
      if (form.Visible || form.settings.Scale != 1) failed++;
      show.Set();
      // Waits, then processes pending messages so the signal can make the form visible before the
      // check.
      Thread.Sleep(500); Application.DoEvents();
      if (!form.Visible) failed++;
      form.settings.LastText = "Box";
      ((Button)form.Controls[1]).PerformClick();
      if (new MainForm(show, false).settings.LastText != "Box") failed++;
      System.Console.WriteLine(3 - failed + " passed, " + failed + " failed");
      // The failure count doubles as the exit code, so zero means every check passed.
      return failed;
    }
  }
}
