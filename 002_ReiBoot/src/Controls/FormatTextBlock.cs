/*
 * Shows a format string in which some words become interactive RichText inlines. RichText elements
 * declared inside the block are collected on the first load. Their DecorationText values fill the
 * {0}, {1}… placeholders of Text, and the formatted string is then cut into plain and marked
 * pieces that replace the Inlines in text order. Changes to Text or to any collected
 * DecorationText restart a 50 ms timer, and one rebuild then runs on the UI dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Helper;
using System.Timers;
using System.Windows.Documents;

namespace ReiBoot.Controls
{
    public class FormatTextBlock : TextBlock
    {
        /// <summary>
        /// Hides TextBlock.Text: this value is only a template, and only the rebuilt Inlines are
        /// displayed.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FormatTextBlock), new PropertyMetadata(string.Empty, TextPropertyChangedCallback));

        public new string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// RichText inlines captured from markup; their order sets the placeholder index each one
        /// fills.
        /// </summary>
        protected RichTextCollection RichTexts { get; set; } = new RichTextCollection();

        /// <summary>
        /// One-shot debounce timer; Elapsed fires on a thread-pool thread, not the UI thread.
        /// </summary>
        protected Timer _timer = new Timer(50) { AutoReset = false };

        public FormatTextBlock()
        {
            _timer.Elapsed += OnTimer;
            Loaded -= FormatTextBlock_Loaded;
            Loaded += FormatTextBlock_Loaded;
        }

        private void Item_DecorationTextChangedEvent(object sender, System.EventArgs e)
        {
            UpdateGenerate();
        }

        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var m = d as FormatTextBlock;
            m?.UpdateGenerate();
        }
        private void FormatTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Only RichText inlines present at the first load are collected; the handler is
            // removed before being added so a repeated Loaded does not subscribe twice.
            if (RichTexts.Count == 0)
            {
                foreach (var item in Inlines)
                {
                    if (item is RichText)
                    {
                        RichTexts.Add(item as RichText);
                        (item as RichText).DecorationTextChangedEvent -= Item_DecorationTextChangedEvent;
                        (item as RichText).DecorationTextChangedEvent += Item_DecorationTextChangedEvent;
                    }
                }
            }
            GenerateText();
        }

        public void GenerateText()
        {
            try
            {
                // With no collected RichText, the declared Inlines stay unchanged and Text is
                // never shown.
                if (RichTexts.Count == 0) return;
                List<string> args = new List<string>();
                foreach (var arg in RichTexts)
                {
                    args.Add(arg.DecorationText);
                }
                // Example: Text "Click {0} to {1}." with words "here" and "retry" gives "Click
                // here to retry."; a placeholder index at or above the RichText count throws
                // FormatException.
                string str = string.Format(Text, args.ToArray());
                // The words act as separators, giving the plain pieces "Click ", " to " and ".";
                // empty pieces between adjacent words are dropped.
                string[] texts = str.Split(RichTexts.Select(p => p.DecorationText).ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Dictionary<int, RichText> richTexts = new Dictionary<int, RichText>();
                foreach (var item in RichTexts)
                {
                    if (!string.IsNullOrEmpty(item.DecorationText))
                    {
                        item.Length = item.DecorationText.Length;
                        // Each found occurrence is overwritten with '^' of equal length, so the
                        // next IndexOf finds the following occurrence, the loop ends, and no other
                        // positions shift.
                        while (str.Contains(item.DecorationText))
                        {
                            int startIndex = str.IndexOf(item.DecorationText);
                            // The first occurrence uses the item itself; later ones use a RichText
                            // from TransExpV2.Trans, because a WPF inline can have only one
                            // parent.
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
                // If no marked word is found in the text, it is shown as one plain run.
                if (richTexts.Count == 0)
                {
                    Inlines.Clear();
                    Inlines.Add(new Run(str));
                    return;
                }
                // In the example, "here" is keyed at 6 and "retry" at 14; the plain pieces then
                // land at 0, 10 and 19, and each is masked so a repeated piece matches its next
                // occurrence.
                foreach (var item in texts)
                {
                    if (str.Contains(item))
                    {
                        int startIndex = str.IndexOf(item);
                        RichText r = new RichText();
                        r.BeginInit();
                        r.StartIndex = startIndex;
                        r.Length = item.Length;
                        r.DecorationText = item;
                        r.EndInit();
                        richTexts.Add(r.StartIndex, r);
                        str = str.Remove(startIndex, item.Length).Insert(startIndex, new string('^', item.Length));
                    }
                }


                // Sorting by start index yields "Click ", here, " to ", retry, "." in the example.
                richTexts = richTexts.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

                Inlines.Clear();
                foreach (var item in richTexts)
                {
                    item.Value.DataContext = this.DataContext;
                    Inlines.Add(item.Value);
                }
            }
            catch (System.Exception ex)
            {

                throw ex;
            }
        }

        public void UpdateGenerate()
        {
            // Stopping and restarting pushes the rebuild 50 ms past the latest change, so a burst
            // of changes causes one rebuild.
            if (_timer.Enabled)
            {
                _timer.Enabled = false;
            }
            _timer.Start();
        }

        /// <summary>
        /// Marshals the rebuild to the application dispatcher, because Inlines belong to the UI
        /// thread.
        /// </summary>
        protected void OnTimer(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                                () =>
                                {
                                    this.GenerateText();

                                }));
        }
    }
}
