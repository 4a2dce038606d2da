using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace PvzPrint {
  static class Program {
    [STAThread]
    static void Main(string[] args) {
      bool create;
      // The named mutex is held for the whole run, so only one copy per session starts.
      using (var m = new Mutex(true, "Local\\PvzJobPrintAgent", out create)) {
        // A second copy signals the running one to show its window, then exits; if the event is
        // not yet created or cannot be opened, the error is ignored.
        if (!create) { try { EventWaitHandle.OpenExisting("Local\\PvzJobPrintAgentShow").Set(); } catch (Exception) {} return; }
        using (var show = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\PvzJobPrintAgentShow")) {
          // Only "--tray" as the first argument starts hidden.
          bool tray = (args != null && args.Length > 0 && args[0] == "--tray");
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
          Application.Run(new MainForm(show, tray));
        }
      }
    }
  }

  class Settings {
    public string Printer { get; set; }
    public float WidthMm { get; set; }
    public float HeightMm { get; set; }
    public float MarginMm { get; set; }
    public float Scale { get; set; }
    public string LastText { get; set; }

    public static Settings Defaults() {
      // Defaults leave LastText null and Printer empty.
      return new Settings { Printer = "", WidthMm = 35, HeightMm = 20, MarginMm = 0, Scale = 1 };
    }
  }
}
