/*
 * Records sampled values from a set of named observers over time, saves and loads them through a
 * storer and loader, and plays them back by interpolation. Record asks every observer to Observe
 * and then appends the running time, so observer sample n matches timeline[n]. Apply finds the
 * segment that holds a requested time and hands every observer one shared ApplyContext carrying
 * the segment's start index and a 0..1 fraction. Save and Load use the same order: version,
 * identifier, timeline, name count, names, then each observer's own data in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace AnimRecorder
{
    /// <summary>
    /// Passed to observers on playback: index is the frame that starts the current segment and t is
    /// the fraction of the way to the next frame.
    /// </summary>
    public class ApplyContext
    {
        public float t;
        public int index;
    }
    public class AnimationRecorder
    {
        /// <summary>
        /// Parallel to observerNames, so entry i of both lists belongs to the same observer; Save
        /// and Load depend on that pairing and order.
        /// </summary>
        readonly List<IAnimateableElement> observer = new List<IAnimateableElement>();
        readonly List<string> observerNames = new List<string>();
        List<float> timeline = new List<float>();
        int cachedLastIndex = -1;
        /// <summary>
        /// Running sum of the deltaTimes passed to Record; each call appends the new sum to
        /// timeline.
        /// </summary>
        float time; //total
        /// <summary>
        /// One instance is reused for every ApplyWithTime call, so observers see the same object
        /// with a new index and t each time.
        /// </summary>
        ApplyContext context = new ApplyContext();
        public AnimationRecorder(){}
        public bool IsEmpty { get{ return timeline.Count == 0; } }
        public float Duration { get {
                return IsEmpty ? 0 : timeline[timeline.Count - 1];
        }}
        public void Save( ValueStorer storer )
        {
            storer.storeInt( 1 );
            storer.storeString("ASS");
            storer.storeFloatList( timeline );
            storer.storeInt( observerNames.Count );
            foreach( var e in observerNames )
            {
                storer.storeString( e );
            }
            foreach( var e in observer )
            {
                e.Store( storer );
            }
        }
        /// <summary> Make sure to remove DontSave entries first </summary>>
        public void Load( ValueLoader loader, ResolveStructure resolver )
        {
            int fileVersion;
            loader.loadInt( out fileVersion );
            if (fileVersion != 1)
                throw new InvalidOperationException("File incompatible");
            string ident;
            loader.loadString(out ident);
            if (ident != "ASS")
                throw new InvalidOperationException("File incompatible type");
            loader.loadFloatList( ref timeline );
            int observerCount;
            loader.loadInt(out observerCount );
            for( int i = 0; i < observerCount; ++i )
            {
                string observerName;
                loader.loadString( out observerName );
                observerNames.Add( observerName );
            }
            // Elements are created only after all names are read, because each element's data
            // follows the full name list in the stream; a name the resolver cannot map aborts the
            // load.
            for( int i = 0; i < observerCount; ++i )
            {
                var newElem = resolver.generateElement(observerNames[i]);
                if( newElem == null )
                {
                    throw new InvalidOperationException("Cannot find entry for " + observerNames[i]);
                }
                observer.Add( newElem );
                newElem.Load( loader, fileVersion );
            }
        }
        public void AddObserver( string name, IAnimateableElement elem )
        {
            observerNames.Add( name );
            observer.Add( elem );
        }
        /// <summary> record deltaTime + record observer values </summary>>
        public void Record( float deltaTime )
        {
            // The first frame must have deltaTime 0 so timeline starts at 0, and later frames need
            // a positive step, which keeps timeline strictly increasing for Apply's search.
            if (timeline.Count == 0 && deltaTime > 0 )
                throw new InvalidOperationException("First deltaTime needs to be 0");
            if (deltaTime <= 0 && timeline.Count > 0)
                throw new InvalidOperationException("deltaTime must not be 0");
            foreach( var element in observer )
            {
                element.Observe();
            }
            time += deltaTime;
            timeline.Add( time );
        }
        /// <summary>
        /// The time parameter hides the running-total field, so playback never changes the
        /// recording total.
        /// </summary>
        public void Apply( float time )
        {
            // At least two frames are needed to interpolate. A time at or past Duration holds the
            // last frame. With timeline [0,0.5,1.5], time 1.0 gives ApplyWithTime(1, 0.5).
            if( timeline.Count <= 1 )
                return;
            if (time < 0)
                return;
            for( int i = 1; i < timeline.Count; ++i )
            {
                if( time < timeline[i] )
                {
                    float TotalDiff = timeline[i] - timeline[i-1]; //normalized time 0..1 between t[i-1] and t[i]
                    float timeDiff = time - timeline[i-1]; //from past timeline
                    // Strictly increasing recorded times keep TotalDiff positive.
                    ApplyWithTime( i-1, timeDiff/TotalDiff );
                    return;
                }
            }
            // Reached only when time is at or past the last entry, e.g. time 2 on [0,0.5,1.5]
            // gives ApplyWithTime(1, 1).
            ApplyWithTime( timeline.Count - 2, 1 );
        }
        private void ApplyWithTime( int index, float t )
        {
            this.cachedLastIndex = index;
            context.index = index;
            context.t = t;
            for( int i = 0,m=observer.Count; i < m; ++i  )
            {
                observer[i].ApplyValue( context );
            }

        }
    }
}
