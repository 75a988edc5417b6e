/*
 * Extends a text Run so that a piece of inline text can act like a link. Any mouse button raises a
 * bubbling Click routed event. A left press runs the bound Command with CommandParameter, but that
 * handler is only attached once the element is Loaded. When Text has no binding at load time,
 * DecorationText is copied into Text. Later DecorationText changes only raise
 * DecorationTextChangedEvent and do not update Text.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace ReiBoot.Controls
{
    /// <summary>
    /// Adds no members, so it is an ObservableCollection of RichText that reports adds and removes
    /// to bound views.
    /// </summary>
    public class RichTextCollection : ObservableCollection<RichText>
    {

    }
    /// <summary>
    /// Run element, that accepts Command binding.
    /// </summary>
    public class RichText : Run, ICommandSource
    {
        /// <summary>
        /// Specifies the Command property
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RichText),
            new FrameworkPropertyMetadata((ICommand)null));
        /// <summary>
        /// Binds two-way by default and defaults to an empty string. CoerceText turns null into
        /// empty, so the getter never returns null.
        /// </summary>
        public static readonly DependencyProperty DecorationTextProperty = DependencyProperty.Register(
          "DecorationText",
          typeof(string),
          typeof(RichText),
          new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDecorationTextChanged, CoerceText));
        
        /// <summary>
        /// Specifies the CommandParameter property
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RichText),
            new FrameworkPropertyMetadata((object)null));

        /// <summary>
        /// Specifies the CommandTarget property
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RichText),
            new FrameworkPropertyMetadata((IInputElement)null));

        /// <summary>
        /// Bubble routing lets ancestors of the run, such as the containing text element, handle
        /// Click as well.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
          "Click",
          RoutingStrategy.Bubble,
          typeof(EventHandler<EventArgs>),
          typeof(RichText));
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        public int StartIndex { get; set; }
        public int Length { get; set; }
        public RichText()
        {
            // Removing before adding keeps at most one subscription for each handler.
            this.Loaded -= new RoutedEventHandler(RichText_Loaded);
            this.Loaded += new RoutedEventHandler(RichText_Loaded);
            this.MouseDown -= new MouseButtonEventHandler(RichText_MouseDown);
            this.MouseDown += new MouseButtonEventHandler(RichText_MouseDown);
        }

        /// <summary>
        /// Fires for any mouse button, so a right click raises Click but does not run Command,
        /// which only the left-button handler executes.
        /// </summary>
        void RichText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        private void RichText_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the element is reloaded, so the remove-then-add pair
            // stops handlers from stacking and running Command several times per click.
            this.MouseLeftButtonDown -= new MouseButtonEventHandler(RichText_MouseLeftButtonDown);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(RichText_MouseLeftButtonDown);

            // An explicit Text binding wins. For example, with DecorationText "Help" and no Text
            // binding, Text becomes "Help" once at load.
            Binding textBinding = BindingOperations.GetBinding(this, Run.TextProperty);

            if (textBinding == null)
            {
                //you can also bind to the DecorationText property
                Text = DecorationText;
            }
        }

        void RichText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no Command set, a left click still raises Click through the MouseDown handler
            // but runs nothing here.
            if (Command != null)
            {
                Command.Execute(CommandParameter);
            }
        }
        public string DecorationText
        {
            get { return (string)GetValue(DecorationTextProperty); }
            set { SetValue(DecorationTextProperty, value); }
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
                return (object)GetValue(CommandParameterProperty);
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
        /// Maps null to string.Empty and passes any other value through unchanged.
        /// </summary>
        static object CoerceText(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
                baseValue = string.Empty;
            return baseValue;
        }

        /// <summary>
        /// Only notifies subscribers. The new value is read from DecorationText or e.NewValue, and
        /// Text is not touched.
        /// </summary>
        static void OnDecorationTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             RichText richText = (RichText)d;
             if (richText != null)
             {
                 richText.DecorationTextChangedEvent?.Invoke(d, new EventArgs());
             }
        }

        public event EventHandler DecorationTextChangedEvent;
    }
}
