/*
 * Keeps one message queue per subscriber object, each paired with a filter predicate. Publish
 * tests every subscriber's filter and enqueues the message for those that accept it, and
 * subscribers later drain their own queue with RetrieveMessage or RetrieveMessages. Re-subscribing
 * replaces the filter and by default clears pending messages. GenericMessage is an IMessage with
 * protected setters that stamps Time.time when no timestamp is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Messaging
{
    public class MessageQueue<TContent> {

        /// <summary>
        /// Keyed by subscriber object using its Equals and GetHashCode; each value holds the filter
        /// and that subscriber's pending messages.
        /// </summary>
        private Dictionary<object, Tuple<Func<IMessage<TContent>, bool>, Queue<IMessage<TContent>>>> queues;
    
        // A message queue contains subscribers and messages in queue waiting to be retrieved
        // subscribers can subscribe to message filters
        public MessageQueue() {
            queues = new Dictionary<object, Tuple<Func<IMessage<TContent>, bool>, Queue<IMessage<TContent>>>>();
        }
    
        // Queues the specified message for every subscriber whose filter accepts it.
        // Returns the number of subscribers engaged.		
        public int Publish(IMessage<TContent> message) {
            var engaged = 0;
            // The filter runs once per subscriber per message; a filter that throws stops the
            // loop, and earlier subscribers keep the message already queued.
            foreach(var queue in queues.Where(q => q.Value.Item1(message))) {
                queue.Value.Item2.Enqueue(message);
                engaged++;
            }
            return engaged;
        }

        // Subscribes the specified receiver
        public void Subscribe(object subscriber, Func<IMessage<TContent>, bool> filter, bool flush = true) {
            // Re-subscribing keeps the existing queue object but swaps in the new filter; with
            // flush false, messages queued under the old filter remain.
            if (queues.ContainsKey(subscriber)) {
                var subscription = queues[subscriber];
                queues[subscriber] = new Tuple<Func<IMessage<TContent>, bool>, Queue<IMessage<TContent>>>(filter, subscription.Item2);
                if (flush) {
                    subscription.Item2.Clear();
                }
            } else {
                queues.Add(subscriber, new Tuple<Func<IMessage<TContent>, bool>, Queue<IMessage<TContent>>>(filter, new Queue<IMessage<TContent>>()));
            }
        }
		
        // Unsubscribes the specified receiver.
        public bool Unsubscribe(object subscriber) {
            // Returns false when the subscriber was not registered; its pending messages are
            // discarded with the entry.
            if(!queues.ContainsKey(subscriber)) return false;
            queues.Remove(subscriber);
            return true;
        }

        // Retrieves the next available message for the specified receiver
        public IMessage<TContent> RetrieveMessage(object subscriber, bool strict = false) {
            if (!queues.ContainsKey(subscriber)) {
                // With strict false, an unknown subscriber cannot be told apart from an empty
                // queue, as both return null.
                if(strict) throw new Exception("Subscriber not registered.");
                return null;
            }
            var queue = queues[subscriber].Item2;
            if (queue.Count == 0) {
                return null;
            }
            return queue.Dequeue();
        }

        // Retrieves all available messages for the specified receiver
        public IEnumerable<IMessage<TContent>> RetrieveMessages(object subscriber, bool strict = false) {

            IMessage<TContent> msg;
            // Lazily dequeues until RetrieveMessage returns null, so messages are consumed only as
            // the caller iterates, and a strict-mode exception surfaces on the first step rather
            // than at the call.
            do {
                msg = RetrieveMessage(subscriber, strict);
                if(msg != null) yield return msg;
            } while (msg != null);
        }

        // Reinitializes the queue
        public void Reinitialize() {
            queues.Clear();
        }

        public IEnumerable<string> Stats() {
            foreach (var key in queues) {
                yield return $"{key.Key} : {key.Value.Item2.Count} messages";
            }
        }
    }

    public interface IMessage<TContent> {
        object sender { get; }
        TContent content { get; }
        float timestamp { get; }
    }

    public class GenericMessage<TContent> : IMessage<TContent> {
        public GenericMessage(object sender, TContent content, float timestamp = -1f) {
            if (sender == null) {
                throw new ArgumentNullException(nameof(sender));
            }
            // -1 marks a missing timestamp, so an explicit -1 is also replaced by Time.time.
            if (timestamp == -1f) {
                timestamp = Time.time;
            }
            this.sender = sender;
            this.content = content;
            this.timestamp = timestamp;
        }

        public object sender { get; protected set; }
        public TContent content { get; protected set; }
        public float timestamp { get; protected set; }

        public override string ToString() =>
            $"{content}| Sent by {sender} on {timestamp}";
    }
}
