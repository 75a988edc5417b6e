/*
 * Splits its Text around marked words and shows the result as a sequence of RichText inlines. The
 * marked words are the DecorationText values of RichText elements found among the Inlines. Unlike
 * a format string, Text is searched as it is, with ordinal matching. Each load re-collects the
 * marked words, skipping pieces this class generated earlier. Changes to Text or to a marked word
 * restart a 50 ms timer, and the rebuild then runs once on the UI dispatcher.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Helper;
using System.Timers;

namespace ReiBoot.Controls
{
    public class RichTextBlock : TextBlock
    {
        /// <summary>
        /// Hides TextBlock.Text; the value is only searched, and the display comes from the rebuilt
        /// Inlines.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RichTextBlock), new PropertyMetadata(string.Empty, TextPropertyChangedCallback));

        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Marked words in the order they were found among the Inlines.
        /// </summary>
        protected RichTextCollection RichTexts { get; set; } = new RichTextCollection();

        /// <summary>
        /// One-shot debounce timer; Elapsed fires off the UI thread.
        /// </summary>
        protected Timer _timer = new Timer(50) { AutoReset = false };

        public RichTextBlock()
        {
            _timer.Elapsed += OnTimer;
            Loaded -= RichTextBlock_Loaded;
            Loaded += RichTextBlock_Loaded;
        }

        private void Item_DecorationTextChangedEvent(object sender, System.EventArgs e)
        {
            UpdateGenerate();
        }

        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var m = d as RichTextBlock;
            m?.UpdateGenerate();
        }
        private void RichTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // After a rebuild, Inlines hold both marked words and generated pieces, so the
            // collection is cleared and refilled on each load to avoid duplicates.
            RichTexts.Clear();
            foreach (var item in Inlines)
            {
                var richText = item as RichText;
                if (richText != null)
                {
                    richText.DecorationTextChangedEvent -= Item_DecorationTextChangedEvent;
                    richText.DecorationTextChangedEvent += Item_DecorationTextChangedEvent;
                    // Every RichText inline, generated or not, gets the change handler, but only
                    // marked words are collected.
                    if (!richText.isOrgData)
                    {
                        RichTexts.Add(richText);
                    }
                }
            }
            GenerateText();
        }

        public void GenerateText()
        {
            try
            {
                if (RichTexts.Count == 0) return;
                string str = Text;
                // Example: Text "Read the guide or contact support" with words "guide" and
                // "support" splits into "Read the " and " or contact ".
                string[] texts = Text.Split(RichTexts.Select(p => p.DecorationText).ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Dictionary<int, RichText> richTexts = new Dictionary<int, RichText>();
                foreach (var item in RichTexts)
                {
                    if (!string.IsNullOrEmpty(item.DecorationText))
                    {
                        item.Length = item.DecorationText.Length;
                        // Masking each hit with '^' of equal length ends the loop and keeps later
                        // positions unchanged; in the example, "guide" is keyed at 9 and "support"
                        // at 26.
                        while (str.Contains(item.DecorationText))
                        {
                            int startIndex = str.IndexOf(item.DecorationText, System.StringComparison.Ordinal);
                            // A repeated word keeps the item for its first occurrence and takes a
                            // TransExpV2.Trans result for later ones, since an inline can have
                            // only one parent.
                            if (richTexts.ContainsValue(item))
                            {
                                RichText r = TransExpV2<RichText, RichText>.Trans(item);
                                r.StartIndex = startIndex;
                                richTexts.Add(startIndex, r);
                            }
                            else
                            {
                                item.StartIndex = startIndex;
                                richTexts.Add(startIndex, item);
                            }
                            str = str.Remove(startIndex, item.Length).Insert(startIndex, new string('^', item.DecorationText.Length));
                        }
                    }
                }
                if (richTexts.Count == 0)
                {
                    Inlines.Clear();
                    // No occurrence was masked here, so the original Text is shown as one plain
                    // run.
                    Inlines.Add(new System.Windows.Documents.Run(Text));
                    return;
                }
                foreach (var item in texts)
                {
                    if (str.Contains(item))
                    {
                        // Plain pieces are placed in text order, and each is masked after use; the
                        // example puts "Read the " at 0 and " or contact " at 14.
                        int startIndex = str.IndexOf(item, System.StringComparison.Ordinal);
                        RichText r = new RichText();
                        r.BeginInit();
                        r.StartIndex = startIndex;
                        r.Length = item.Length;
                        r.DecorationText = item;
                        // Marks the piece as generated so the next Loaded does not treat it as a
                        // marked word.
                        r.isOrgData = true;
                        r.EndInit();
                        richTexts.Add(r.StartIndex, r);
                        str = str.Remove(startIndex, item.Length).Insert(startIndex, new string('^', item.Length));
                    }
                }


                // Sorting by start index yields "Read the ", guide, " or contact ", support for
                // the example.
                richTexts = richTexts.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

                Inlines.Clear();
                foreach (var item in richTexts)
                {
                    // Gives every rebuilt inline this block's DataContext so bindings such as
                    // Command resolve against it.
                    item.Value.DataContext = this.DataContext;
                    Inlines.Add(item.Value);
                }
            }
            catch (System.Exception ex)
            {
                // Logs the offending Text, message and stack trace before rethrowing to the
                // caller.
                LogHelper.WriteLog("Text is error:" + this.Text);
                LogHelper.WriteLog("GenerateText is error:" + ex.Message);
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(ex, true);
                LogHelper.WriteLog("Stack trace:" + st.ToString());
                throw ex;
            }
        }

        public void UpdateGenerate()
        {
            if (_timer.Enabled)
            {
                _timer.Enabled = false;
            }
            // Restarting delays the rebuild until 50 ms after the latest change.
            _timer.Start();
        }

        protected void OnTimer(object sender, ElapsedEventArgs e)
        {
            // Marshals to the application dispatcher because Inlines may only be touched on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                                () =>
                                {
                                    this.GenerateText();

                                }));
        }
    }

    /// <summary>
    /// Named collection type for the marked words held by both text blocks.
    /// </summary>
    public class RichTextCollection : ObservableCollection<RichText>
    {
    }
}
