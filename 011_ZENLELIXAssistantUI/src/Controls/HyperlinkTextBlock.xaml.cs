/*
 * Provides a user control that holds a link address and its display text as two string dependency
 * properties. Both start as null, and the code-behind adds no behaviour beyond loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls
{
    public partial class HyperlinkTextBlock : UserControl
    {
        public HyperlinkTextBlock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property named Uri is a plain string, so no parsing happens when it is set.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register(
            name: nameof(Uri), propertyType: typeof(string),
            ownerType: typeof(HyperlinkTextBlock));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
        
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            name: nameof(Text), propertyType: typeof(string),
            ownerType: typeof(HyperlinkTextBlock));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
