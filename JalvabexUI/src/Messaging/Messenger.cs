using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalvabexUI.Messaging
{
    /// <summary>
    /// Message bus. A message goes to every live recipient registered for its exact type and
    /// token; a message sent without a token goes only to registrations without a token.
    /// Recipients are held weakly (a registered action lives as long as its recipient), except a
    /// string recipient, which names a channel and is kept. Recipients are matched with Equals, so
    /// an equal string unregisters.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger _default = new Messenger();

        private readonly object _sync = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        /// <summary>
        /// A WeakReference to the action alone would let a lambda that nothing else holds be
        /// collected while its recipient still lives. This table keeps each action alive exactly as
        /// long as its recipient.
        /// </summary>
        private readonly ConditionalWeakTable<object, List<Delegate>> _actionsByRecipient = new ConditionalWeakTable<object, List<Delegate>>();

        public static Messenger Default
        {
            get { return _default; }
        }

        public void Register<T>(object recipient, Action<T> action)
        {
            Register<T>(recipient, null, action);
        }

        public void Register<T>(object recipient, string token, Action<T> action)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException("recipient");
            }
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            var registration = new Registration { MessageType = typeof(T), Token = token };
            // A string recipient and its action are held strongly, so they stay until
            // unregistered.
            if (recipient is string)
            {
                registration.StrongRecipient = recipient;
                registration.StrongAction = action;
            }
            else
            {
                registration.Recipient = new WeakReference(recipient);
                registration.Action = new WeakReference(action);
            }
            lock (_sync)
            {
                if (registration.Recipient != null)
                {
                    // This entry is the only strong hold on the action; without it GetAction could
                    // return null for a live recipient.
                    _actionsByRecipient.GetValue(recipient, r => new List<Delegate>()).Add(action);
                }
                _registrations.Add(registration);
            }
        }

        public void Send<T>(T message)
        {
            Send<T>(message, null);
        }

        public void Send<T>(T message, string token)
        {
            // Targets are gathered under the lock and called after it is released. Handlers then
            // run without blocking other threads, and if they change _registrations the loop below
            // is unaffected.
            var targets = new List<KeyValuePair<Registration, Action<T>>>();
            lock (_sync)
            {
                for (int i = 0; i < _registrations.Count; i++)
                {
                    var registration = _registrations[i];
                    var action = registration.GetAction();
                    if (action == null)
                    {
                        // The recipient is gone.
                        registration.Removed = true;
                        // Stepping the index back keeps the loop on the element that moved into
                        // this slot.
                        _registrations.RemoveAt(i--);
                        continue;
                    }
                    if (registration.MessageType == typeof(T) && registration.Token == token)
                    {
                        targets.Add(new KeyValuePair<Registration, Action<T>>(registration, (Action<T>)action));
                    }
                }
            }
            // Every registration matched above is called once, in registration order.
            foreach (var target in targets)
            {
                // A handler may unregister others of the same message.
                if (!target.Key.Removed)
                {
                    target.Value(message);
                }
            }
        }

        public void Unregister(object recipient)
        {
            Remove(recipient, null, false, null);
        }

        public void Unregister<T>(object recipient)
        {
            Remove(recipient, typeof(T), false, null);
        }

        public void Unregister<T>(object recipient, string token)
        {
            Remove(recipient, typeof(T), true, token);
        }

        private void Remove(object recipient, Type messageType, bool byToken, string token)
        {
            if (recipient == null)
            {
                return;
            }
            lock (_sync)
            {
                for (int i = 0; i < _registrations.Count; i++)
                {
                    var registration = _registrations[i];
                    var current = registration.GetRecipient();
                    if (current == null)
                    {
                        registration.Removed = true;
                        _registrations.RemoveAt(i--);
                        continue;
                    }
                    // A null messageType matches every type, which is how Unregister(recipient)
                    // drops all its registrations. byToken separates "any token" from "only the
                    // null token".
                    if (!object.Equals(current, recipient)
                        || (messageType != null && registration.MessageType != messageType)
                        || (byToken && registration.Token != token))
                    {
                        continue;
                    }
                    registration.Removed = true;
                    _registrations.RemoveAt(i--);
                    List<Delegate> actions;
                    if (registration.Action != null && _actionsByRecipient.TryGetValue(current, out actions))
                    {
                        // The delegate is dropped from the recipient's entry so it no longer lives
                        // as long as the recipient. List.Remove takes out only one instance when
                        // the same action was registered twice.
                        actions.Remove(registration.Action.Target as Delegate);
                    }
                }
            }
        }

        private sealed class Registration
        {
            public Type MessageType;
            public string Token;
            public object StrongRecipient;
            public Delegate StrongAction;
            public WeakReference Recipient;
            public WeakReference Action;
            /// <summary>
            /// Send reads this outside the lock, possibly after another thread has set it during
            /// Remove.
            /// </summary>
            public volatile bool Removed;

            public object GetRecipient()
            {
                return StrongRecipient ?? (Recipient != null ? Recipient.Target : null);
            }

            public Delegate GetAction()
            {
                if (StrongAction != null)
                {
                    return StrongAction;
                }
                // The action is kept alive by the recipient's entry; both go together.
                return Recipient.Target != null ? Action.Target as Delegate : null;
            }
        }
    }
}
