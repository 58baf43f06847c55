using System;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Identifies something that can be watched or written. Equality and hashing use only id, so
    /// two end points with different sources but the same id are equal.
    /// </summary>
    public readonly struct EndPoint
    {
        /// <summary>
        /// Default has isValid false and a null id.
        /// </summary>
        public static readonly EndPoint INVALID = default;
        
        public readonly object id;
        public readonly DataPoint source; //To ID where the endpoint lives
        public readonly bool readable;    //To ID if we need a watcher (optional)
        public readonly bool writable;    //To ID if its one-way (optional)
        
        public readonly DataPoint proxy;  //To ID if the endpoint is a proxy for something else (i.e. Enum::Int)

        public readonly bool isValid;

        public EndPoint(object id, DataPoint source, bool readable, bool writable, DataPoint proxy = default)
        {
            this.id = id;
            this.source = source;
            this.readable = readable;
            this.writable = writable;
            this.proxy = proxy;
            isValid = true;
        }
        
        /// <summary>
        /// True only when a valid proxy data point was given.
        /// </summary>
        public bool isProxy => proxy.isValid;


        public override string ToString()
        {
            return source.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj is EndPoint endPoint)
            {
                return Equals(endPoint.id, id);
            }

            return false;
        }

        public bool Equals(EndPoint other)
        {
            return Equals(id, other.id);
        }

        public override int GetHashCode()
        {
            return id?.GetHashCode() ?? 0;
        }
    }
}
