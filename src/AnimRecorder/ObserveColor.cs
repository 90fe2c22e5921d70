/*
 * Samples a sprite's colour through SpriteColorObserer on each Observe call, appending one value
 * per channel list. On apply it blends sample index and index+1 by context.t. Store writes the
 * lists in r, g, b, a order, and Load reads them back in that same order. fileVersion is not used.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AnimRecorder.Elements
{
    /// <summary> Records a colour as one list per channel: r, g, b, a. </summary>
    public class ObserveColor : IAnimateableElement
    {
        readonly SpriteColorObserer source;
        List<float> r = new List<float>();
        List<float> g = new List<float>();
        List<float> b = new List<float>();
        List<float> a = new List<float>();
        public ObserveColor( SpriteColorObserer source )
        {
            this.source = source;
        }
        public void Observe()
        {
            var c = source.color;
            r.Add( c.r );
            g.Add( c.g );
            b.Add( c.b );
            a.Add( c.a );
        }
        public void ApplyValue( ApplyContext context )
        {
            // Needs a sample at i+1, so at least two samples are required. Color.Lerp clamps t to
            // 0..1; for example, t 0.25 between alpha 0 and 1 gives 0.25.
            int i = context.index;
            var from = new Color( r[i], g[i], b[i], a[i] );
            var to = new Color( r[i+1], g[i+1], b[i+1], a[i+1] );
            source.color = Color.Lerp( from, to, context.t );
        }
        public void Store( ValueStorer storer )
        {
            storer.storeFloatList( r );
            storer.storeFloatList( g );
            storer.storeFloatList( b );
            storer.storeFloatList( a );
        }
        public void Load( ValueLoader loader, int fileVersion )
        {
            loader.loadFloatList( ref r );
            loader.loadFloatList( ref g );
            loader.loadFloatList( ref b );
            loader.loadFloatList( ref a );
        }
    }
}
