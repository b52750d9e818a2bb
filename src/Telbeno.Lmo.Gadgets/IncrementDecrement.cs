/*
 * A spin box built in code: a text box beside two repeat buttons that add or subtract Step from
 * Value, a dependency property that binds two-way by default. The number and the text are kept in
 * step both ways. OnValueChanged writes each new value into the text box, and ReadText parses
 * typed text back when the box loses focus or Value is read.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// A number the user types, or steps up and down with the arrows beside it
    /// </summary>
    public class IncrementDecrement : UserControl
    {
        /// <summary>
        /// Starts at 0, and a bound source receives the arrows' changes without asking for two-way
        /// binding.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(IncrementDecrement), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextBox m_text = new TextBox { Width = 48, VerticalContentAlignment = VerticalAlignment.Center, Text = "0" };

        public IncrementDecrement()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7, Height = 11, Width = 18 };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7, Height = 11, Width = 18 };
            // A repeat button keeps raising Click while held. Each step starts from Value, which
            // first takes in the typed text: with "12" typed and the box still focused, one click
            // up gives 17.
            up.Click += (s, e) => Value += Step;
            down.Click += (s, e) => Value -= Step;
            m_text.LostFocus += (s, e) => ReadText();
            var arrows = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            arrows.Children.Add(up);
            arrows.Children.Add(down);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_text);
            panel.Children.Add(arrows);
            Content = panel;
        }

        /// <summary>
        /// How much an arrow changes the number
        /// </summary>
        public int Step { get; set; } = 5;

        public int Value
        {
            get
            {
                // Typed text counts even before the box loses focus.
                ReadText();
                return (int)GetValue(ValueProperty);
            }
            set { SetValue(ValueProperty, value); }
        }

        private void ReadText()
        {
            int typed;
            // Text that does not parse, such as empty or "abc", leaves the value as it was.
            if (int.TryParse(m_text.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out typed) && typed != (int)GetValue(ValueProperty))
            {
                SetValue(ValueProperty, typed);
            }
        }

        /// <summary>
        /// Writes the number in the current culture, the same one ReadText parses with.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IncrementDecrement)d).m_text.Text = ((int)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }
    }
}
