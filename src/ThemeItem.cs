/*
 * Plain data holder pairing a theme's display name with an image path.
 */
namespace BrasaRio
{
    public class ThemeItem
    {
        public string Name { get; set; }
        public string ImagePath { get; set; }
    }
}
