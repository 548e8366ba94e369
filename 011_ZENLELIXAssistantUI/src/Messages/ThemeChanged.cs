/*
 * A message that carries the newly selected theme type to subscribers.
 */
using ZENLELIX.Assistant.UI.Models;

namespace ZENLELIX.Assistant.UI.Messages
{
    public class ThemeChanged
    {
        public ThemeChanged(ThemeType newThemeType)
        {
            NewThemeType = newThemeType;
        }
        public ThemeType NewThemeType { get; }
    }
}
