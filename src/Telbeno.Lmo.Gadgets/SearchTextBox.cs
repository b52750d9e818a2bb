using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// A text box that asks for a search (Search) when the user presses Enter in it
    /// </summary>
    public class SearchTextBox : TextBox
    {
        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                RaiseEvent(new RoutedEventArgs(SearchEvent, this));
                e.Handled = true;
            }
        }
    }
}
