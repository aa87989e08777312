/*
 * Shows a message in a rich text box, turning each <b>…</b> pair in the text into bold text with
 * the tags removed, and offers buttons to close the dialog or open the stored link. The
 * constructor first builds the controls, then stores the link in a static field shared by every
 * instance, and only then fills the box. The button and link-click handlers read that stored state
 * later. Failures while filling the box or launching a link are caught and shown in a message box
 * whose title and message are cut out of the exception text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace sablona
{
    public class FormInternetVystup : Form
    {
        #region promenne

        /// <summary>
        /// Start and end indices of each matched opening and closing bold tag, found in the
        /// lower-cased text and consumed in order by the filling loop.
        /// </summary>
        private List<KeyValuePair<int, int>> _list = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Static, so the value passed to the latest constructor replaces it for every instance of
        /// the form.
        /// </summary>
        private static string _sLink = "http://downloads.example/free-software/";
        private string sBoldPocatecniTag = "<b>";
        private string sBoldUzaviraciTag = "</b>";
        private KeyValuePair<int, int> _rep;

        private System.ComponentModel.IContainer components = null;
        private Button btOKzhodnoceni;
        private RichTextBox richTextBox1;
        private Button btOpenDownloadSite;

        #endregion //promenne

        #region konstruktory

        public FormInternetVystup(string sText, string sLink)
        {
            // Must run before the text is filled, since filling writes into richTextBox1.
            InitializeComponent();
            _sLink = sLink;
            UpravTextDleTaguBold(sText);
        }

        #endregion //konstruktory

        #region metody

        private void UpravTextDleTaguBold(string sText)
        {
            try
            {
                // Tags are searched in a lower-cased copy so "<B>" matches too, while the
                // substrings are cut from the original text at the same indices.
                string s = sText.ToLower();
                int i = s.IndexOf(sBoldPocatecniTag);
                int j = 0;
                if (i != -1)
                    j = s.IndexOf(sBoldUzaviraciTag, i);
                // Each opening tag is paired with the next closing tag after it and after the last
                // pair. The loop stops as soon as either search runs out, so unmatched tags stay as
                // plain text.
                while (i != -1 && j != -1)
                {
                    _rep = new KeyValuePair<int, int>(i, j);
                    _list.Add(_rep);
                    i = s.IndexOf(sBoldPocatecniTag, i + sBoldPocatecniTag.Length);
                    // The closing search starts at the later of the next opening tag and the end
                    // of the previous closing tag, so a stray closing tag between two pairs is
                    // skipped.
                    j = s.IndexOf(sBoldUzaviraciTag, Math.Max(i, j + sBoldUzaviraciTag.Length));
                }
                // When the first opening tag is at index 0, nothing precedes it, so each pair
                // appends the plain text up to the next pair. Otherwise each pair appends the
                // plain text from the previous closing tag up to itself.
                bool bJeNaZacTag = false;
                int Count = 0, last_j = 0;
                if (_list.Count > 0)
                {
                    if (_list[0].Key == 0)
                        bJeNaZacTag = true;
                }
                // Example: "a<b>X</b>c" gives the single pair (1,5), so the loop appends "a", then
                // bold "X", and sets last_j to 9. The tail step after the loop then appends "c".
                foreach (KeyValuePair<int, int> vDvojice in _list)
                {
                    if (bJeNaZacTag)
                    {
                        //nastav vybrany text b+fc odeber
                        NastavAPakOdeberBoldFC(richTextBox1, sText.Substring(vDvojice.Key + sBoldPocatecniTag.Length,
                            vDvojice.Value - (vDvojice.Key + sBoldPocatecniTag.Length)));
                        //pokud bude ten priste b tak nadintuj
                        if (_list.Count > Count + 1)
                            richTextBox1.SelectedText = sText.Substring(vDvojice.Value + sBoldUzaviraciTag.Length,
                                _list[Count + 1].Key - (vDvojice.Value + sBoldUzaviraciTag.Length));
                    }
                    else
                    {
                        //nadintuj za text pred tagem
                        richTextBox1.SelectedText = sText.Substring(last_j, vDvojice.Key - last_j);
                        //nastav vybrany text b+fc odeber
                        NastavAPakOdeberBoldFC(richTextBox1, sText.Substring(vDvojice.Key + sBoldPocatecniTag.Length,
                            vDvojice.Value - (vDvojice.Key + sBoldPocatecniTag.Length)));
                        last_j = vDvojice.Value + sBoldUzaviraciTag.Length;
                    }
                    Count++;
                }
                // This appends whatever follows the last closing tag.
                if (_list.Count > 0)
                    richTextBox1.SelectedText = sText.Substring(_list[_list.Count - 1].Value + sBoldUzaviraciTag.Length,
                        sText.Length - (_list[_list.Count - 1].Value + sBoldUzaviraciTag.Length));
                // With no bold pairs, the link is written above the unchanged text. When pairs
                // exist, the link is not put into the box.
                if (_list.Count == 0)
                    richTextBox1.Text += _sLink + "\n" + sText;
            }
            catch (Exception e)
            {
                string s = e.ToString();
                int pL = s.IndexOf('\n');
                int pD = s.IndexOf(':');
                // Exception text usually starts "Type: message" followed by a newline, so the part
                // before the first colon becomes the caption and the rest of that line becomes the
                // message. Anything else is shown whole.
                if (pL != -1 && pD != -1 && pD + 1 < s.Length && pL > pD)
                    MessageBox.Show(" " + s.Substring(pD + 1, pL - pD - 1), s.Substring(0, pD));
                else
                    MessageBox.Show(" " + e.ToString());
            }
        }

        /// <summary>
        /// Appending at the caret with bold switched on and then off makes only s bold and leaves
        /// text appended later regular.
        /// </summary>
        private void NastavAPakOdeberBoldFC(RichTextBox rich, string s)
        {
            NastavBold(rich);
            rich.SelectedText = s;
            OdeberBold(rich);
        }

        private void NastavBold(RichTextBox richText)
        {
            // SelectionFont is null when the selection spans more than one font, and the style is
            // then left unchanged.
            if (richText.SelectionFont == null)
                return;
            FontStyle newFontStyle = richText.SelectionFont.Style;
            if (!richText.SelectionFont.Bold)
                newFontStyle |= FontStyle.Bold;
            richText.SelectionFont = new Font(richText.SelectionFont, newFontStyle);
        }

        private void OdeberBold(RichTextBox richText)
        {
            if (richText.SelectionFont == null)
                return;
            FontStyle newFontStyle = richText.SelectionFont.Style;
            if (richText.SelectionFont.Bold)
                newFontStyle &= ~FontStyle.Bold;
            richText.SelectionFont = new Font(richText.SelectionFont, newFontStyle);
        }

        #region udalosti
        private void btOKzhodnoceni_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btOpenDownloadSite_Click(object sender, EventArgs e)
        {
            try
            {
                // Hands the stored link to the operating system shell, which opens it with its
                // associated program.
                System.Diagnostics.Process.Start(_sLink);
            }
            catch (Exception ex)
            {
                string s = ex.ToString();
                int pL = s.IndexOf('\n');
                int pD = s.IndexOf(':');
                if (pL != -1 && pD != -1 && pD + 1 < s.Length && pL > pD)
                    MessageBox.Show(" " + s.Substring(pD + 1, pL - pD - 1), s.Substring(0, pD));
                else
                    MessageBox.Show(" " + ex.ToString());
            }
        }

        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                // Opens any link the rich text box detected in its content.
                System.Diagnostics.Process.Start(e.LinkText);
            }
            catch (Exception ex)
            {
                string s = ex.ToString();
                int pL = s.IndexOf('\n');
                int pD = s.IndexOf(':');
                if (pL != -1 && pD != -1 && pD + 1 < s.Length && pL > pD)
                    MessageBox.Show(" " + s.Substring(pD + 1, pL - pD - 1), s.Substring(0, pD));
                else
                    MessageBox.Show(" " + ex.ToString());
            }
        }
        #endregion //udalosti
        #endregion //metody

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box is anchored on all sides so it resizes with the form, while the buttons
        /// stay pinned to the bottom corners.
        /// </summary>
        private void InitializeComponent()
        {
            this.btOKzhodnoceni = new Button();
            this.richTextBox1 = new RichTextBox();
            this.btOpenDownloadSite = new Button();
            this.SuspendLayout();
            // 
            // btOKzhodnoceni
            // 
            this.btOKzhodnoceni.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOKzhodnoceni.Location = new Point(306, 342);
            this.btOKzhodnoceni.Name = "btOKzhodnoceni";
            this.btOKzhodnoceni.Size = new Size(97, 23);
            this.btOKzhodnoceni.TabIndex = 0;
            this.btOKzhodnoceni.Text = "Close";
            this.btOKzhodnoceni.UseVisualStyleBackColor = true;
            this.btOKzhodnoceni.Click += new EventHandler(this.btOKzhodnoceni_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.richTextBox1.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.richTextBox1.Location = new Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new Size(403, 336);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            this.richTextBox1.LinkClicked += new LinkClickedEventHandler(this.richTextBox1_LinkClicked);
            // 
            // btOpenDownloadSite
            // 
            this.btOpenDownloadSite.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btOpenDownloadSite.Location = new Point(0, 342);
            this.btOpenDownloadSite.Name = "btOpenDownloadSite";
            this.btOpenDownloadSite.Size = new Size(193, 23);
            this.btOpenDownloadSite.TabIndex = 2;
            this.btOpenDownloadSite.Text = "Open download site?";
            this.btOpenDownloadSite.UseVisualStyleBackColor = true;
            this.btOpenDownloadSite.Click += new EventHandler(this.btOpenDownloadSite_Click);
            // 
            // FormInternetVystup
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(403, 364);
            this.Controls.Add(this.btOpenDownloadSite);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.btOKzhodnoceni);
            this.Name = "FormInternetVystup";
            this.Text = "New version available:";
            this.ResumeLayout(false);
        }
    }
}
