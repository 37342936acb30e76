/*
 * Holds the name, size and position of an image placed on a label, all four set through the
 * constructor.
 */
namespace NorreLia
{
    class ImageOnLabel
    {
        public int Width = 0;
        public int Height = 0;
        public string Name = "";
        public Positions Position = Positions.TOP;

        public ImageOnLabel(string name, int width, int height, Positions position)
        {
            Name = name;
            Width = width;
            Height = height;
            Position = position;
        }
    }
}
