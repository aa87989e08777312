/*
 * Xunit tests for FormInternetVystup that show the form, then check the rich text box's text, the
 * message box captions it raises and the shell launches its links cause. ZachytZpravy catches
 * message boxes by closing, from a timer, every open form except the dialog. Tests must therefore
 * not run in parallel, which the assembly attribute ensures. The launch tests pass the path of a
 * marker-writing shell script as the link, then wait for the marker to appear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sablona
{
    public class FormInternetVystupTests
    {
        #region pomocne

        private static FormInternetVystup Zobraz(string sText, string sLink)
        {
            FormInternetVystup form = new FormInternetVystup(sText, sLink);
            form.Show();
            return form;
        }

        /// <summary>
        /// Runs the action and returns the caption of every message box it opened: a timer closes
        /// each open form other than the dialog.
        /// </summary>
        private static List<string> ZachytZpravy(Action akce)
        {
            List<string> titulky = new List<string>();
            // Timer ticks run on the UI thread, so they fire only while a message loop pumps, such
            // as a modal message box's. If no box opens, nothing is recorded.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // ToList copies the collection first, because closing a form removes it from
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (!(f is FormInternetVystup))
                    {
                        titulky.Add(f.Text);
                        f.Close();
                    }
            };
            timer.Start();
            try { akce(); }
            finally { timer.Dispose(); }
            return titulky;
        }

        /// <summary>
        /// An executable script in a new temporary folder that leaves a mark beside itself when run.
        /// </summary>
        private static string VytvorSkript()
        {
            // A random folder keeps the script and its marker from clashing with leftovers of
            // earlier runs.
            string sSlozka = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(sSlozka);
            string sSkript = Path.Combine(sSlozka, "open.sh");
            // $0 is the script's own path, so running it creates the file "<script>.mark" that
            // PockejNaZnacku looks for.
            File.WriteAllText(sSkript, "#!/bin/sh\ntouch \"$0.mark\"\n");
            // The script needs the execute bit before the shell can run it, and the wait ensures
            // the bit is set before it is returned.
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + sSkript + "\"") { UseShellExecute = false }).WaitForExit();
            return sSkript;
        }

        private static bool PockejNaZnacku(string sSkript)
        {
            // Polls at most 100 times at 100 ms, roughly ten seconds, pumping events so a launch
            // started from the UI can proceed.
            for (int i = 0; i < 100 && !File.Exists(sSkript + ".mark"); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return File.Exists(sSkript + ".mark");
        }

        private static void Klikni(Form form, string sTlacitko)
        {
            ((Button)form.Controls[sTlacitko]).PerformClick();
        }

        #endregion //pomocne

        #region testy

        /// <summary>
        /// In the first case the matched &lt;B&gt;…&lt;/B&gt; pair is removed whatever its case,
        /// while the lone &lt;b&gt; stays in the text.
        /// </summary>
        [Theory]
        [InlineData("a<B>b</B>c<b>d", "abc<b>d")]
        [InlineData("<b>A</b> mid <b>B</b> end", "A mid B end")]
        public void TagyBoldSeOdeberou(string sText, string sOcekavany)
        {
            using (FormInternetVystup form = Zobraz(sText, "http://example.test/"))
                Assert.Equal(sOcekavany, form.Controls["richTextBox1"].Text);
        }

        [Fact]
        public void TextBezTaguMaNadSebouSvujLink()
        {
            using (FormInternetVystup form = Zobraz("Update ready", "http://example.test/v2/"))
                Assert.Equal("http://example.test/v2/\nUpdate ready", form.Controls["richTextBox1"].Text);
        }

        [Fact]
        public void PrekryteTagyUkazouChybuAOknoSeOtevre()
        {
            FormInternetVystup form = null;
            // The form is assigned inside the action so a message box raised while it is built and
            // shown is captured.
            List<string> titulky = ZachytZpravy(() => form = Zobraz("<b>a<b>b</b>c</b>", "http://example.test/"));
            using (form)
            {
                Assert.Equal(new[] { "System.ArgumentOutOfRangeException" }, titulky);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void OpenDownloadSitePredaLinkShellu()
        {
            string sSkript = VytvorSkript();
            using (FormInternetVystup form = Zobraz("Update ready", sSkript))
            {
                Assert.Empty(ZachytZpravy(() => Klikni(form, "btOpenDownloadSite")));
                Assert.True(PockejNaZnacku(sSkript));
            }
        }

        [Fact]
        public void OpenDownloadSiteBezLinkuUkazeChybu()
        {
            using (FormInternetVystup form = Zobraz("Update ready", ""))
                Assert.Equal(new[] { "System.InvalidOperationException" }, ZachytZpravy(() => Klikni(form, "btOpenDownloadSite")));
        }

        [Fact]
        public void KliknutyOdkazVTextuSePredaShellu()
        {
            string sSkript = VytvorSkript();
            using (FormInternetVystup form = Zobraz("Update ready", "http://example.test/"))
            {
                Control rich = form.Controls["richTextBox1"];
                // OnLinkClicked is protected, so reflection raises LinkClicked as if the user
                // clicked a link whose text is the script path.
                MethodInfo onLinkClicked = typeof(RichTextBox).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Empty(ZachytZpravy(() => onLinkClicked.Invoke(rich, new object[] { new LinkClickedEventArgs(sSkript) })));
                Assert.True(PockejNaZnacku(sSkript));
            }
        }

        [Fact]
        public void CloseZavreOkno()
        {
            // There is no using block, because the close button is expected to dispose the form
            // itself.
            FormInternetVystup form = Zobraz("Update ready", "http://example.test/");
            Klikni(form, "btOKzhodnoceni");
            Assert.True(form.IsDisposed);
        }

        #endregion //testy
    }
}
