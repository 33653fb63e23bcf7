// Stand-in for the Poly2Tri core (Poly2Tri C# port) beside src/Poly2Tri/P2T.cs: point sets, polygons and a triangulation (ear clipping / hull fan with point insertion).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Poly2Tri
{
    /// <summary>
    /// Points from a Polygon are ear-clipped, while points from a PointSet or ConstrainedPointSet
    /// get a convex-hull fan with the inner points inserted. The triangles are therefore in general
    /// not Delaunay, unlike Poly2Tri's sweep, which yields a constrained Delaunay triangulation.
    /// </summary>
    public enum TriangulationAlgorithm { DTSweep }
    public enum TriangulationMode { Unconstrained, Constrained, Polygon }

    public class TriangulationPoint
    {
        public double X, Y;
        public TriangulationPoint(double x, double y) { X = x; Y = y; }
        public override string ToString() { return "[" + X + "," + Y + "]"; }
    }

    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y) : base(x, y) { }
        public PolygonPoint Next { get; set; }
        public PolygonPoint Previous { get; set; }
    }

    public class DelaunayTriangle
    {
        public readonly TriangulationPoint[] Points = new TriangulationPoint[3];
        public DelaunayTriangle(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c) { Points[0] = a; Points[1] = b; Points[2] = c; }
        public bool Contains(TriangulationPoint p) { return Points[0] == p || Points[1] == p || Points[2] == p; }
    }

    public interface ITriangulatable
    {
        IList<TriangulationPoint> Points { get; }
        IList<DelaunayTriangle> Triangles { get; }
        TriangulationMode TriangulationMode { get; }
        void Prepare(TriangulationContext tcx);
        void AddTriangle(DelaunayTriangle t);
        void AddTriangles(IEnumerable<DelaunayTriangle> list);
        void ClearTriangles();
    }

    public class PointSet : ITriangulatable
    {
        protected List<DelaunayTriangle> _triangles = new List<DelaunayTriangle>();
        public IList<TriangulationPoint> Points { get; private set; }
        public IList<DelaunayTriangle> Triangles { get { return _triangles; } }
        public virtual TriangulationMode TriangulationMode { get { return TriangulationMode.Unconstrained; } }
        public PointSet(List<TriangulationPoint> points) { Points = new List<TriangulationPoint>(points); }
        public virtual void Prepare(TriangulationContext tcx) { _triangles.Clear(); tcx.Points.AddRange(Points); }
        public void AddTriangle(DelaunayTriangle t) { _triangles.Add(t); }
        public void AddTriangles(IEnumerable<DelaunayTriangle> list) { _triangles.AddRange(list); }
        public void ClearTriangles() { _triangles.Clear(); }
    }

    public class ConstrainedPointSet : PointSet
    {
        public int[] EdgeIndex { get; private set; }
        public ConstrainedPointSet(List<TriangulationPoint> points, int[] index) : base(points) { EdgeIndex = index; }
        public ConstrainedPointSet(List<TriangulationPoint> points) : base(points) { }
        public override TriangulationMode TriangulationMode { get { return TriangulationMode.Constrained; } }
    }

    public class Polygon : ITriangulatable
    {
        protected List<TriangulationPoint> _points = new List<TriangulationPoint>();
        protected List<DelaunayTriangle> _triangles = new List<DelaunayTriangle>();
        protected List<Polygon> _holes;
        public Polygon(IList<PolygonPoint> points)
        {
            if (points.Count < 3) throw new ArgumentException("List has fewer than 3 points", "points");
            if (points[0].X == points[points.Count - 1].X && points[0].Y == points[points.Count - 1].Y) points = points.Take(points.Count - 1).ToList();
            _points.AddRange(points.Cast<TriangulationPoint>());
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Next = points[(i + 1) % points.Count];
                points[i].Previous = points[(i + points.Count - 1) % points.Count];
            }
        }
        public Polygon(IEnumerable<PolygonPoint> points) : this(points as IList<PolygonPoint> ?? points.ToArray()) { }
        public Polygon(params PolygonPoint[] points) : this((IList<PolygonPoint>)points) { }
        public IList<TriangulationPoint> Points { get { return _points; } }
        public IList<DelaunayTriangle> Triangles { get { return _triangles; } }
        public IList<Polygon> Holes { get { return _holes; } }
        public TriangulationMode TriangulationMode { get { return TriangulationMode.Polygon; } }
        public void AddHole(Polygon poly) { if (_holes == null) _holes = new List<Polygon>(); _holes.Add(poly); }
        /// <summary>
        /// Hole points are not added and holes are never cut out, unlike Poly2Tri, which
        /// triangulates around each added hole.
        /// </summary>
        public void Prepare(TriangulationContext tcx) { _triangles.Clear(); tcx.Points.AddRange(_points); }
        public void AddTriangle(DelaunayTriangle t) { _triangles.Add(t); }
        public void AddTriangles(IEnumerable<DelaunayTriangle> list) { _triangles.AddRange(list); }
        public void ClearTriangles() { _triangles.Clear(); }
    }

    public class PolygonSet
    {
        protected List<Polygon> _polygons = new List<Polygon>();
        public PolygonSet() { }
        public PolygonSet(Polygon poly) { _polygons.Add(poly); }
        public PolygonSet(IEnumerable<Polygon> polygons) { _polygons.AddRange(polygons); }
        public void Add(Polygon p) { _polygons.Add(p); }
        public IEnumerable<Polygon> Polygons { get { return _polygons; } }
    }

    public abstract class TriangulationContext
    {
        public readonly List<TriangulationPoint> Points = new List<TriangulationPoint>(200);
        public ITriangulatable Triangulatable { get; private set; }
        public TriangulationMode TriangulationMode { get; protected set; }
        public abstract TriangulationAlgorithm Algorithm { get; }
        public virtual void PrepareTriangulation(ITriangulatable t)
        {
            Clear();
            Triangulatable = t;
            TriangulationMode = t.TriangulationMode;
            t.Prepare(this);
        }
        public virtual void Clear() { Points.Clear(); }
    }

    public class DTSweepContext : TriangulationContext
    {
        public override TriangulationAlgorithm Algorithm { get { return TriangulationAlgorithm.DTSweep; } }
    }

    public static class DTSweep
    {
        static double Cross(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c) { return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X); }

        static bool InTriangle(TriangulationPoint p, TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
        {
            return Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
        }

        public static void Triangulate(DTSweepContext tcx)
        {
            var t = tcx.Triangulatable;
            // EdgeIndex is never read, so a ConstrainedPointSet is triangulated as free points,
            // unlike Poly2Tri, which keeps its edges in the result.
            var tris = tcx.TriangulationMode == TriangulationMode.Polygon ? EarClip(tcx.Points) : HullAndInsert(tcx.Points);
            t.AddTriangles(tris);
        }

        // Ear clipping of a simple polygon (either winding); triangles come out counter-clockwise.
        static List<DelaunayTriangle> EarClip(List<TriangulationPoint> pts)
        {
            var result = new List<DelaunayTriangle>();
            var ring = new List<TriangulationPoint>(pts);
            double area = 0;
            for (int i = 0; i < ring.Count; i++) { var a = ring[i]; var b = ring[(i + 1) % ring.Count]; area += a.X * b.Y - b.X * a.Y; }
            if (area < 0) ring.Reverse();
            int guard = ring.Count * ring.Count;
            while (ring.Count > 3 && guard-- > 0)
            {
                bool clipped = false;
                for (int i = 0; i < ring.Count; i++)
                {
                    var prev = ring[(i + ring.Count - 1) % ring.Count]; var cur = ring[i]; var next = ring[(i + 1) % ring.Count];
                    if (Cross(prev, cur, next) <= 0) continue;
                    bool ear = true;
                    foreach (var p in ring)
                        if (p != prev && p != cur && p != next && InTriangle(p, prev, cur, next)) { ear = false; break; }
                    if (!ear) continue;
                    result.Add(new DelaunayTriangle(prev, cur, next));
                    ring.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (ring.Count == 3) result.Add(new DelaunayTriangle(ring[0], ring[1], ring[2]));
            return result;
        }

        // Convex hull fanned into triangles, then each inner point splits the triangle holding it.
        static List<DelaunayTriangle> HullAndInsert(List<TriangulationPoint> pts)
        {
            var result = new List<DelaunayTriangle>();
            if (pts.Count < 3) return result;
            var sorted = pts.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var hull = new List<TriangulationPoint>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0) hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            if (hull.Count < 3) return result;
            for (int i = 1; i < hull.Count - 1; i++) result.Add(new DelaunayTriangle(hull[0], hull[i], hull[i + 1]));
            foreach (var p in pts)
            {
                if (hull.Contains(p)) continue;
                for (int i = 0; i < result.Count; i++)
                {
                    var tr = result[i].Points;
                    if (!InTriangle(p, tr[0], tr[1], tr[2])) continue;
                    result.RemoveAt(i);
                    if (Cross(tr[0], tr[1], p) > 0) result.Add(new DelaunayTriangle(tr[0], tr[1], p));
                    if (Cross(tr[1], tr[2], p) > 0) result.Add(new DelaunayTriangle(tr[1], tr[2], p));
                    if (Cross(tr[2], tr[0], p) > 0) result.Add(new DelaunayTriangle(tr[2], tr[0], p));
                    break;
                }
            }
            return result;
        }
    }
}
