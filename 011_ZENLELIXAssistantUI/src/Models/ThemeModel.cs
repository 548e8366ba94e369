/*
 * Immutable holder of a theme's path, name and type, set once by its primary constructor.
 */
namespace ZENLELIX.Assistant.UI.Models;

public class ThemeModel(string path, string name, ThemeType themeType)
{

    public string Path { get; } = path;
    public string Name { get; } = name;
    public ThemeType ThemeType { get; } = themeType;

}
