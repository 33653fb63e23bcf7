/*
 * Static entry points that triangulate polygons, point sets and constrained point sets. Each input
 * gets a new context from CreateContext, is loaded into it with PrepareTriangulation, and is then
 * passed to the dispatcher. Every algorithm value currently ends in the sweep implementation. A
 * PolygonSet is handled one polygon at a time, each with its own context.
 */
namespace Poly2Tri
{
    public static class P2T
    {
        /// <summary>
        /// Algorithm used by the overloads that take no algorithm argument.
        /// </summary>
        private static TriangulationAlgorithm _defaultAlgorithm = TriangulationAlgorithm.DTSweep;

        public static void Triangulate( PolygonSet ps )
        {
            foreach( Polygon p in ps.Polygons )
            {
                Triangulate( p );
            }
        }

        public static void Triangulate( Polygon p )
        {
            Triangulate( _defaultAlgorithm, p );
        }

        public static void Triangulate( ConstrainedPointSet cps )
        {
            Triangulate( _defaultAlgorithm, cps );
        }

        public static void Triangulate( PointSet ps )
        {
            Triangulate( _defaultAlgorithm, ps );
        }

        public static TriangulationContext CreateContext( TriangulationAlgorithm algorithm )
        {
            TriangulationAlgorithm alg = algorithm;
            switch( alg )
            {
                case( TriangulationAlgorithm.DTSweep ):
                // The default label shares this branch, so any enum value yields a DTSweepContext.
                default:
                    return new DTSweepContext();                
            }
        }

        public static void Triangulate( TriangulationAlgorithm algorithm, ITriangulatable t )
        {
            TriangulationContext tcx = CreateContext( algorithm );
            // The input must be loaded before dispatch, because Triangulate(tcx) only reads the
            // prepared context.
            tcx.PrepareTriangulation( t );
            Triangulate( tcx );
        }

        public static void Triangulate( TriangulationContext tcx )
        {
            TriangulationAlgorithm alg = tcx.Algorithm;
            switch( alg )
            {
                case( TriangulationAlgorithm.DTSweep ):
                default:
                    // This cast throws InvalidCastException for any context that is not a
                    // DTSweepContext.
                    DTSweep.Triangulate( (DTSweepContext) tcx );
                    break;
            }
        }

        public static void Warmup()
        {
        }
    }
}
