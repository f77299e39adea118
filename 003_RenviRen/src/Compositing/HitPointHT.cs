using System.Collections.Generic;
using System.Drawing;

namespace Compositing
{
    /// <summary>
    /// The clickable areas of the panel and the object behind each. Where areas overlap, the one
    /// added last is found.
    /// </summary>
    public class HitPointHT
    {
        private List<KeyValuePair<Rectangle, object>> areas = new List<KeyValuePair<Rectangle, object>>();

        public void Add(Rectangle area, object item)
        {
            areas.Add(new KeyValuePair<Rectangle, object>(area, item));
        }

        public bool IsHitPoint(Point p)
        {
            return ObjectAt(p) != null;
        }

        /// <returns>The object whose area holds the point, or null.</returns>
        public object ObjectAt(Point p)
        {
            for (int i = areas.Count - 1; i >= 0; i--)
            {
                if (areas[i].Key.Contains(p))
                    return areas[i].Value;
            }
            return null;
        }
    }
}
