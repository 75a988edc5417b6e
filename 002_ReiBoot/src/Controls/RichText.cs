/*
 * A Run that acts as a clickable, command-capable word inside FormatTextBlock or RichTextBlock.
 * DecorationText is the word those blocks look for in their text. Every change to it raises
 * DecorationTextChangedEvent, which is how the blocks learn they must rebuild. The blocks write
 * StartIndex and Length as they place each piece. A mouse press raises the routed Click event, and
 * a left-button press executes Command.
 */
using AppService.Component;
using ReiBoot.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace ReiBoot.Controls
{
    public class RichText : Run, ICommandSource
    {
        public static readonly DependencyProperty CommandProperty =
           DependencyProperty.Register("Command", typeof(ICommand), typeof(RichText),
                                       new FrameworkPropertyMetadata((ICommand)null));

        /// <summary>
        /// Binds two-way by default, and the coercion turns null into an empty string, so the
        /// getter never returns null.
        /// </summary>
        public static readonly DependencyProperty DecorationTextProperty = DependencyProperty.Register("DecorationText", typeof(string), typeof(RichText), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDecorationTextChanged, CoerceText));

        public static readonly DependencyProperty CommandParameterProperty =
           DependencyProperty.Register("CommandParameter", typeof(object), typeof(RichText),
                                       new FrameworkPropertyMetadata((object)null));

        public static readonly DependencyProperty CommandTargetProperty =
           DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RichText),
                                       new FrameworkPropertyMetadata((IInputElement)null));

        /// <summary>
        /// Plain CLR event; the hosting blocks subscribe to it to schedule a rebuild.
        /// </summary>
        public event EventHandler DecorationTextChangedEvent;

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
                                                         RoutingStrategy.Bubble,
                                                         typeof(EventHandler<RoutedEventArgs>),
                                                         typeof(RichText));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Number of characters the piece covers in the host's text; set by the host before
        /// masking.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Stays -1 until a host block assigns the piece's position in its text.
        /// </summary>
        private int _startIndex = -1;

        public int StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

        public RichText()
        {
            Loaded -= RichText_Loaded;
            Loaded += RichText_Loaded;
            MouseDown -= RichText_MouseDown;
            MouseDown += RichText_MouseDown;
        }

        private void RichText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button raises Click, which bubbles to ancestors.
            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        private void RichText_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps one subscription even when Loaded fires more than once.
            MouseLeftButtonDown -= RichText_MouseLeftButtonDown;
            MouseLeftButtonDown += RichText_MouseLeftButtonDown;

            // Run.Text shows DecorationText only when Text has no binding. This happens once per
            // load, so later DecorationText changes reach the display only through a host rebuild.
            if (BindingOperations.GetBinding(this, ReiBoot.Controls.RichText.TextProperty) == null)
            {
                Text = DecorationText;
            }
        }

        private void RichText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Command != null)
            {
                // Runs with CommandParameter directly; CanExecute is not queried and CommandTarget
                // is not used here.
                Command.Execute(CommandParameter);
            }
        }

        public string DecorationText
        {
            get
            {
                return (string)GetValue(DecorationTextProperty);
            }
            set
            {
                SetValue(DecorationTextProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)GetValue(CommandTargetProperty);
            }
            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        /// <summary>
        /// Set true by RichTextBlock on the plain pieces it generates, so its Loaded handler does
        /// not collect them as marked words.
        /// </summary>
        public bool isOrgData { get; set; }

        private static object CoerceText(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
            {
                baseValue = string.Empty;
            }

            return baseValue;
        }

        /// <summary>
        /// Raised only when the coerced value actually changes, as dependency property callbacks
        /// are.
        /// </summary>
        private static void OnDecorationTextChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var m = d as RichText;
            if (m != null)
            {
                m.DecorationTextChangedEvent?.Invoke(d, new EventArgs());
            }
        }
    }
}
