/*
 * Tracks whether the app uses the light or dark theme. At construction it selects the theme whose
 * type matches the saved runtime setting. Each change of SelectedTheme swaps the brush resource
 * dictionary in the application resources, saves the new type and publishes ThemeChanged. The
 * toolkit generates the SelectedTheme and AvailableThemes properties from the marked fields and
 * calls OnSelectedThemeChanged from the setter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.RuntimeSettings;
using ZENLELIX.Assistant.UI.Messages;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Assistant.UI.Models
{
    public partial class ThemeSelectionModel : ObservableObject
    {
        private readonly IPublisher<ThemeChanged> _themeChangedPublisher;
        private readonly IRuntimeSettingsService _runtimeSettingsService;
        private readonly ILogger<ThemeSelectionModel> _logger;

        private const string LIGHT_THEME_PATH = "pack://application:,,,/ZENLELIX.Themes.Common;component/Brushes/LightTheme.xaml";
        private const string DARK_THEME_PATH = "pack://application:,,,/ZENLELIX.Themes.Common;component/Brushes/DarkTheme.xaml";
        
        public ThemeSelectionModel(IPublisher<ThemeChanged> publisher, IRuntimeSettingsService runtimeSettingsService, ILogger<ThemeSelectionModel> logger)
        {
            _themeChangedPublisher = publisher;
            _runtimeSettingsService = runtimeSettingsService;
            _logger = logger;

            // The chained assignment sets CurrentTheme first and then SelectedTheme. First throws
            // if the saved type matches no theme.
            SelectedTheme = CurrentTheme = AvailableThemes.First(theme => (int)theme.ThemeType == _runtimeSettingsService.ThemeType);

            // The generated setter skips the change handler when the value equals the default
            // light theme, so this publish makes sure subscribers hear the starting theme. It is
            // not awaited.
            _ = _themeChangedPublisher.PublishAsync(new ThemeChanged(SelectedTheme.ThemeType));
        }

        [ObservableProperty]
        private ThemeModel _selectedTheme = _lightTheme;
        private static ThemeModel _lightTheme = new(LIGHT_THEME_PATH, "Light", ThemeType.Light);
        private static ThemeModel _darkTheme = new(DARK_THEME_PATH, "Dark", ThemeType.Dark);
        
        /// <summary>
        /// A public static field shared by all instances; it is set in the constructor and again
        /// after each successful swap.
        /// </summary>
        public static ThemeModel CurrentTheme = _lightTheme;

        [ObservableProperty]
        private List<ThemeModel> _availableThemes = [_darkTheme, _lightTheme];

        partial void OnSelectedThemeChanged(ThemeModel value)
            {
                try
                {
                    var brushesResourceDictionary = Application.Current.Resources.MergedDictionaries.FirstOrDefault(dictionary => AvailableThemes.Any(theme => theme.Path == dictionary.Source.ToString()));
            
                    // Removing before adding keeps a single theme dictionary merged. The new one
                    // goes last, which is where WPF resource lookups look first.
                    Application.Current.Resources.MergedDictionaries.Remove(brushesResourceDictionary);
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri(value.Path) });

                    // Reached only when the swap succeeds. On an exception, CurrentTheme and the
                    // saved setting stay unchanged even though SelectedTheme already holds the new
                    // value.
                    CurrentTheme = value;
                    _runtimeSettingsService.ThemeType = (int)value.ThemeType;
                    _ = _themeChangedPublisher.PublishAsync(new ThemeChanged(value.ThemeType));
                }
                catch (System.Exception exception)
                {
                    _logger.LogError(exception, $"Could nod changed theme. Path: {value.Path}, Type: {value.ThemeType}");
                }
            }
    }
}
