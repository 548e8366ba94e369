/*
 * Keeps a PasswordBox and a bindable SecureString in sync in both directions. Typing raises
 * PasswordChanged, which copies the box's characters into a new read-only SecureString and assigns
 * it to SecurePassword. A value pushed into SecurePassword from the binding goes the other way and
 * writes the text back into the box. The _isPasswordChanging flag stops that write-back while the
 * behavior is assigning the property itself.
 */
using Microsoft.Xaml.Behaviors;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Behaviors
{
    public class BindPasswordBehavior : Behavior<PasswordBox>
    {
        /// <summary>
        /// Binds two-way by default, so the bound source receives each new SecureString without
        /// Mode=TwoWay in XAML.
        /// </summary>
        public static readonly DependencyProperty SecurePasswordProperty = DependencyProperty.Register(nameof(SecurePassword), typeof(SecureString), typeof(BindPasswordBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSecurePasswordChanged));

        private bool _isPasswordChanging;

        public SecureString? SecurePassword
        {
            get => (SecureString?)GetValue(SecurePasswordProperty);
            set => SetValue(SecurePasswordProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PasswordChanged += OnPasswordChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PasswordChanged -= OnPasswordChanged;
            base.OnDetaching();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Without this guard, assigning SecurePassword would set the box's Password again.
            // That setter raises PasswordChanged and re-enters this handler with a fresh
            // SecureString each time.
            _isPasswordChanging = true;

            var secureString = new SecureString();
            var unsecureString = AssociatedObject.Password;
            foreach (var character in unsecureString)
            {
                secureString.AppendChar(character);
            }

            // Made read-only before it is published, so whoever receives it through the binding
            // cannot append to it.
            secureString.MakeReadOnly();
            SecurePassword = secureString;

            _isPasswordChanging = false;
        }

        private static void OnSecurePasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bindingBehavior = (BindPasswordBehavior)d;
            bindingBehavior.UpdatePasswordBoxFromSecureString();
        }

        private void UpdatePasswordBoxFromSecureString()
        {
            if (_isPasswordChanging)
            {
                return;
            }

            if (SecurePassword != null)
            {
                // The BSTR is an unmanaged plain-text copy. ZeroFreeBSTR in the finally block
                // clears and frees it even if setting Password throws.
                IntPtr bstr = Marshal.SecureStringToBSTR(SecurePassword);
                try
                {
                    AssociatedObject.Password = Marshal.PtrToStringBSTR(bstr);
                }
                finally
                {
                    Marshal.ZeroFreeBSTR(bstr);
                }
            }
            else
            {
                // A null SecurePassword empties the box.
                AssociatedObject.Password = string.Empty;
            }
        }
    }
}
