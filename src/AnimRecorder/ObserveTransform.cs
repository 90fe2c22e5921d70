/*
 * Samples a transform's local position once per Observe call into one list per axis. On apply it
 * interpolates between samples index and index+1. Store writes x, y, z, and Load must read them
 * back in that order; fileVersion is ignored. ZeroPosition and OffsetPosition change only what is
 * applied, never the stored samples.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AnimRecorder.Elements
{
    /// <summary>
    /// Records a transform's local position as one list per axis. With ZeroPosition the positions
    /// are taken relative to the first sample; OffsetPosition is added on apply.
    /// </summary>
    public class ObserveTransform : IAnimateableElement
    {
        readonly Transform target;
        List<float> x = new List<float>();
        List<float> y = new List<float>();
        List<float> z = new List<float>();
        public Vector3 OffsetPosition { get; set; }
        public bool ZeroPosition { get; set; }
        public ObserveTransform( Transform target )
        {
            this.target = target;
        }
        public void Observe()
        {
            var p = target.localPosition;
            x.Add( p.x );
            y.Add( p.y );
            z.Add( p.z );
        }
        public void ApplyValue( ApplyContext context )
        {
            var p = new Vector3( lerp( x, context ), lerp( y, context ), lerp( z, context ) );
            if( ZeroPosition )
            {
                // Subtracting the first sample makes the path start at the origin. For example, a
                // first x of 2 and an interpolated x of 5 give 3, and OffsetPosition is added
                // after that.
                p -= new Vector3( x[0], y[0], z[0] );
            }
            target.localPosition = p + OffsetPosition;
        }
        static float lerp( List<float> values, ApplyContext context )
        {
            // Unclamped linear blend: t 0.5 between 4 and 10 gives 7. A t outside 0..1
            // extrapolates past the two samples.
            float from = values[context.index];
            return from + ( values[context.index + 1] - from ) * context.t;
        }
        public void Store( ValueStorer storer )
        {
            storer.storeFloatList( x );
            storer.storeFloatList( y );
            storer.storeFloatList( z );
        }
        public void Load( ValueLoader loader, int fileVersion )
        {
            loader.loadFloatList( ref x );
            loader.loadFloatList( ref y );
            loader.loadFloatList( ref z );
        }
    }
}
