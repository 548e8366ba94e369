/*
 * Provides a general WPF card as a user control with slots for header, body, buttons and footer
 * content, plus an image, all as dependency properties that a host sets or binds. The content
 * slots are typed object, so strings, elements or view models can be passed. No property has a
 * change callback, so values are only stored for bindings to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls
{
    public partial class Card : UserControl
    {
        /// <summary>
        /// Loads the card's XAML so that named elements exist before anything uses them.
        /// </summary>
        public Card()
        {
            InitializeComponent();
        }
        
        public static readonly DependencyProperty FooterContentProperty = DependencyProperty.Register(
            name: nameof(FooterContent), propertyType: typeof(object),
            ownerType: typeof(Card));

        public object FooterContent
        {
            get => GetValue(FooterContentProperty);
            set => SetValue(FooterContentProperty, value);
        }

        public static readonly DependencyProperty ButtonsContentProperty = DependencyProperty.Register(
            name: nameof(ButtonsContent), propertyType: typeof(object),
            ownerType: typeof(Card));

        public object ButtonsContent
        {
            get => GetValue(ButtonsContentProperty);
            set => SetValue(ButtonsContentProperty, value);
        }

        public static readonly DependencyProperty BodyContentProperty = DependencyProperty.Register(
            name: nameof(BodyContent), propertyType: typeof(object),
            ownerType: typeof(Card));

        public object BodyContent
        {
            get => GetValue(BodyContentProperty);
            set => SetValue(BodyContentProperty, value);
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            name: nameof(Header), propertyType: typeof(object),
            ownerType: typeof(Card));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Registered the same way as the product card's image: it defaults to an empty string, and
        /// AffectsRender makes each change invalidate rendering.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register(
            name: nameof(ImageUrl), propertyType: typeof(object), ownerType: typeof(Card),
            typeMetadata: new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public object ImageUrl
        {
            get => GetValue(ImageUrlProperty);
            set => SetValue(ImageUrlProperty, value);
        }
    }
}
