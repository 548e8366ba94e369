/*
 * Exposes a product card as a WPF user control whose only logic is loading its markup. Everything
 * else is a set of dependency properties that a host sets or binds to describe one product. They
 * cover the image, name, version and minor version, the release-notes address, slots for button
 * and footer content, and a version selector fed by items source, selected item, string format and
 * display member path. None of the properties has a change callback, so setting one only stores
 * the value for bindings to read.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls
{
    public partial class AvailableProductCard : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the control's XAML and wires up its named elements, so it has
        /// to run before anything touches them.
        /// </summary>
        public AvailableProductCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed object rather than string, so either a path string or an image object can be
        /// passed. It starts as an empty string, and AffectsRender makes every change invalidate
        /// the control's rendering.
        /// </summary>
        public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register(
        name: nameof(ImageUrl), propertyType: typeof(object),
        ownerType: typeof(AvailableProductCard),
        typeMetadata: new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public object ImageUrl
        {
            get => GetValue(ImageUrlProperty);
            set => SetValue(ImageUrlProperty, value);
        }

        /// <summary>
        /// Holds any content for the buttons area; it is null unless the host supplies it.
        /// </summary>
        public static readonly DependencyProperty ButtonsContentProperty = DependencyProperty.Register(
            name: nameof(ButtonsContent), propertyType: typeof(object),
            ownerType: typeof(AvailableProductCard));

        public object ButtonsContent
        {
            get => GetValue(ButtonsContentProperty);
            set => SetValue(ButtonsContentProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the value is null until set, and the getter's string
        /// cast then returns null.
        /// </summary>
        public static readonly DependencyProperty ProductNameProperty = DependencyProperty.Register(
            name: nameof(ProductName), propertyType: typeof(string),
            ownerType: typeof(AvailableProductCard));

        public string ProductName
        {
            get => (string)GetValue(ProductNameProperty);
            set => SetValue(ProductNameProperty, value);
        }

        public static readonly DependencyProperty ProductVersionProperty = DependencyProperty.Register(
            name: nameof(ProductVersion), propertyType: typeof(string),
            ownerType: typeof(AvailableProductCard));

        public string ProductVersion
        {
            get => (string)GetValue(ProductVersionProperty);
            set => SetValue(ProductVersionProperty, value);
        }

        public static readonly DependencyProperty ProductMinorVersionProperty = DependencyProperty.Register(
            name: nameof(ProductMinorVersion), propertyType: typeof(string),
            ownerType: typeof(AvailableProductCard));

        public string ProductMinorVersion
        {
            get => (string)GetValue(ProductMinorVersionProperty);
            set => SetValue(ProductMinorVersionProperty, value);
        }

        /// <summary>
        /// Held as a plain string, so nothing parses or checks the address when it is set.
        /// </summary>
        public static readonly DependencyProperty ReleaseNotesUriProperty = DependencyProperty.Register(
            name: nameof(ReleaseNotesUri), propertyType: typeof(string),
            ownerType: typeof(AvailableProductCard));

        public string ReleaseNotesUri
        {
            get => (string)GetValue(ReleaseNotesUriProperty);
            set => SetValue(ReleaseNotesUriProperty, value);
        }

        /// <summary>
        /// The metadata sets the default to true, so the selector stays enabled unless a host sets
        /// false; without it, a bool property would start as false.
        /// </summary>
        public static readonly DependencyProperty IsVersionSelectorEnabledProperty = DependencyProperty.Register(
            name: nameof(IsVersionSelectorEnabled), propertyType: typeof(bool),
            ownerType: typeof(AvailableProductCard), typeMetadata: new PropertyMetadata(defaultValue: true));

        public bool IsVersionSelectorEnabled
        {
            get => (bool)GetValue(IsVersionSelectorEnabledProperty);
            set => SetValue(IsVersionSelectorEnabledProperty, value);
        }

        /// <summary>
        /// A non-generic IEnumerable, so any collection type can feed the selector.
        /// </summary>
        public static readonly DependencyProperty VersionSelectorItemsSourceProperty = DependencyProperty.Register(
            name: nameof(VersionSelectorItemsSource), propertyType: typeof(IEnumerable),
            ownerType: typeof(AvailableProductCard));

        public IEnumerable VersionSelectorItemsSource
        {
            get => (IEnumerable)GetValue(VersionSelectorItemsSourceProperty);
            set => SetValue(VersionSelectorItemsSourceProperty, value);
        }

        /// <summary>
        /// Registered without BindsTwoWayByDefault, so a binding that must receive the user's pick
        /// needs Mode=TwoWay written out.
        /// </summary>
        public static readonly DependencyProperty VersionSelectorSelectedItemProperty = DependencyProperty.Register(
            name: nameof(VersionSelectorSelectedItem), propertyType: typeof(object),
            ownerType: typeof(AvailableProductCard));

        public object VersionSelectorSelectedItem
        {
            get => GetValue(VersionSelectorSelectedItemProperty);
            set => SetValue(VersionSelectorSelectedItemProperty, value);
        }

        /// <summary>
        /// Typed object, not string, so any value is stored without conversion.
        /// </summary>
        public static readonly DependencyProperty VersionSelectorItemStringFormatProperty =
            DependencyProperty.Register(
                name: nameof(VersionSelectorItemStringFormat), propertyType: typeof(object),
                ownerType: typeof(AvailableProductCard));

        public object VersionSelectorItemStringFormat
        {
            get => GetValue(VersionSelectorItemStringFormatProperty);
            set => SetValue(VersionSelectorItemStringFormatProperty, value);
        }

        /// <summary>
        /// Also typed object; it is stored as given and never validated as a property path.
        /// </summary>
        public static readonly DependencyProperty VersionSelectorDisplayMemberPathProperty = DependencyProperty.Register(
            name: nameof(VersionSelectorDisplayMemberPath), propertyType: typeof(object),
            ownerType: typeof(AvailableProductCard));

        public object VersionSelectorDisplayMemberPath
        {
            get => GetValue(VersionSelectorDisplayMemberPathProperty);
            set => SetValue(VersionSelectorDisplayMemberPathProperty, value);
        }

        /// <summary>
        /// Holds any footer content; it is null by default.
        /// </summary>
        public static readonly DependencyProperty FooterContentProperty = DependencyProperty.Register(
            name: nameof(FooterContent), propertyType: typeof(object),
            ownerType: typeof(AvailableProductCard));

        public object FooterContent
        {
            get => GetValue(FooterContentProperty);
            set => SetValue(FooterContentProperty, value);
        }
    }
}
