/*
 * Runs a single-instance WinForms agent that edits label print settings in a property grid and
 * prints the last text onto a label-sized page. A named mutex marks the first instance, and a
 * later launch signals a named event that the first instance waits on and marshals to the UI
 * thread to show its window. Settings load from JSON at startup, keeping defaults on any failure,
 * and are saved on each print.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace PvzPrint {
  static class Program {
    [STAThread]
    static void Main(string[] args) {
      bool create;
      using (var m = new Mutex(true, "Local\\PvzJobPrintAgent", out create)) {
        // A later instance only wakes the first one and exits; any failure to open the event is
        // ignored.
        if (!create) { try { EventWaitHandle.OpenExisting("Local\\PvzJobPrintAgentShow").Set(); } catch (Exception) {} return; }
        using (var show = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\PvzJobPrintAgentShow")) {
          bool tray = (args != null && args.Length > 0 && args[0] == "--tray");
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
          Application.Run(new MainForm(show, tray));
        }
      }
    }
  }

  class MainForm : Form {
    internal static string SettingsPath = Application.UserAppDataPath + "/settings.json";
    internal Settings settings = Settings.Defaults();
    bool tray;

    public MainForm(EventWaitHandle show, bool tray) {
      this.tray = tray;
      Text = "PvzPrint";
      try { settings = new JavaScriptSerializer().Deserialize<Settings>(File.ReadAllText(SettingsPath)) ?? settings; } catch (Exception) {}
      Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings });
      Controls.Add(new Button { Text = "Print", Dock = DockStyle.Bottom });
      Controls[1].Click += (o, e) => Print();
      new NotifyIcon { Icon = SystemIcons.Application, Visible = true }.DoubleClick += (o, e) => ShowWindow();
      // The handle must exist before BeginInvoke can run, because in tray mode the form is never
      // shown first.
      CreateHandle();
      // A timeout of -1 waits forever, and false re-arms the wait, so every signal of the
      // auto-reset event shows the window.
      ThreadPool.RegisterWaitForSingleObject(show, (o, t) => BeginInvoke((Action)ShowWindow), null, -1, false);
    }

    /// <summary>
    /// While tray is true, the form stays hidden even when Application.Run makes it visible.
    /// </summary>
    protected override void SetVisibleCore(bool value) {
      base.SetVisibleCore(value && !tray);
    }

    void ShowWindow() {
      tray = false;
      Show();
      Activate();
    }

    void Print() {
      File.WriteAllText(SettingsPath, new JavaScriptSerializer().Serialize(settings));
      var doc = new PrintDocument();
      if (settings.Printer != "") doc.PrinterSettings.PrinterName = settings.Printer;
      // PaperSize takes hundredths of an inch, so 35 mm / 0.254 gives 137.
      doc.DefaultPageSettings.PaperSize = new PaperSize("Label", (int)(settings.WidthMm / .254), (int)(settings.HeightMm / .254));
      doc.PrintPage += (o, e) => {
        // Millimeter units let MarginMm move the origin directly.
        e.Graphics.PageUnit = GraphicsUnit.Millimeter;
        e.Graphics.TranslateTransform(settings.MarginMm, settings.MarginMm);
        e.Graphics.DrawString(settings.LastText, new Font(Font.FontFamily, Font.Size * settings.Scale), Brushes.Black, 0, 0);
      };
      doc.Print();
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
      return new Settings { Printer = "", WidthMm = 35, HeightMm = 20, MarginMm = 0, Scale = 1 };
    }
  }
}
