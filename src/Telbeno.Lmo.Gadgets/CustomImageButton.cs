/*
 * A WPF button whose content is an Image bound to the button's own Image dependency property, so
 * setting Image, in code or by binding, changes the picture shown. Text is a second dependency
 * property that the button carries but never displays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// A button showing an image, with a text it carries (the id of the item it acts on)
    /// </summary>
    public class CustomImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(CustomImageButton));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomImageButton));

        public CustomImageButton()
        {
            var image = new System.Windows.Controls.Image();
            // The binding's Source is the button itself, so the picture follows the Image property
            // whatever the DataContext is.
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding("Image") { Source = this });
            Content = image;
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
