/*
 * Event data for crop-view events, carrying a name plus an index, an index with a description, or
 * an object.
 */
using System;

namespace ZennoRel.Portable.FromCrossImage
{
    public class CropViewEventArgs : EventArgs
    {
        public readonly string EventName;
        public readonly int EventIndex;
        public readonly string EventDesc;
        /// <summary>
        /// Fields that the chosen constructor does not set keep their defaults: a null string or
        /// object, or an index of zero.
        /// </summary>
        public readonly object CastObject;

        public CropViewEventArgs(string eventName, int eventIndex)
        {
            EventName = eventName;
            EventIndex = eventIndex;
        }

        public CropViewEventArgs(string eventName, object castObject)
        {
            EventName = eventName;
            CastObject = castObject;
        }

        public CropViewEventArgs(string eventName, int eventIndex, string desc)
        {
            EventName = eventName;
            EventIndex = eventIndex;
            EventDesc = desc;
        }
    }
}
