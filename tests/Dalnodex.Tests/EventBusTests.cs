/*
 * Exercises the static EventBus.Instance. A listener gets only messages of the exact type it
 * implements IEventListener for, and subscribing it twice still yields one delivery.
 * Unsubscribing, or posting null, delivers nothing. A listener that removes itself inside
 * HandleEvent does not cost the other listeners their call. The bus is shared by every test, so
 * each test makes fresh listeners and checks only their own lists.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using Xunit;

namespace Dalnodex.Tests
{
    public class EventBusTests
    {
        private class SpeedListener : IEventListener<OnSpeedChanged>
        {
            public readonly List<OnSpeedChanged> Received = new List<OnSpeedChanged>();

            public void HandleEvent(OnSpeedChanged message)
            {
                this.Received.Add(message);
            }
        }

        [Fact]
        public void PostEventReachesOnlyListenersOfThatExactType()
        {
            var listener = new SpeedListener();
            EventBus.Instance.Subscribe(listener);
            // The second Subscribe of the same listener is expected to be ignored; Assert.Single
            // below fails if the message arrives twice.
            EventBus.Instance.Subscribe(listener);
            var message = new OnSpeedChanged { speedValue = 0.5f };

            EventBus.Instance.PostEvent(message);
            // OnLoopPlayed goes to the same bus but must not reach a listener typed for
            // OnSpeedChanged.
            EventBus.Instance.PostEvent(new OnLoopPlayed { loopStart = 1, loopEnd = 4 });

            Assert.Same(message, Assert.Single(listener.Received));
        }

        [Fact]
        public void UnsubscribedListenerAndNullMessageReceiveNothing()
        {
            var listener = new SpeedListener();
            EventBus.Instance.Subscribe(listener);
            EventBus.Instance.Unsubscribe(listener);

            EventBus.Instance.PostEvent(new OnSpeedChanged());
            // The explicit type argument is needed because a bare null gives the compiler nothing
            // to infer T from.
            EventBus.Instance.PostEvent<OnSpeedChanged>(null);

            Assert.Empty(listener.Received);
        }

        [Fact]
        public void ListenerThatUnsubscribesWhileHandlingLeavesTheOthersTheirEvent()
        {
            var leaving = new LeavingListener();
            var staying = new SpeedListener();
            EventBus.Instance.Subscribe(leaving);
            EventBus.Instance.Subscribe(staying);

            EventBus.Instance.PostEvent(new OnSpeedChanged());
            // After the first post, Handled stays at 1, so the leaving listener really was
            // removed. The staying listener still gets both posts, so removing a listener
            // mid-delivery neither skips the next one nor breaks the loop.
            EventBus.Instance.PostEvent(new OnSpeedChanged());

            Assert.Equal(1, leaving.Handled);
            Assert.Equal(2, staying.Received.Count);
        }

        private class LeavingListener : IEventListener<OnSpeedChanged>
        {
            public int Handled;

            public void HandleEvent(OnSpeedChanged message)
            {
                this.Handled++;
                EventBus.Instance.Unsubscribe(this);
            }
        }
    }
}
