/*
 * Pairs a drawing-surface point with a consist and a track.
 */
using System.Drawing;
using RenviRen.Vehicles;

namespace RenviRen {
    public struct CollisionItem
    {
        public PointF p;
        public Consist consist;
        public Track track;
    }

}
