/*
 * Checks how a Context subclass resolves what it registers. Create builds a Service by taking its
 * constructor argument from the singleton registrations. It fills [Inject] properties only with
 * events added through AddEvent, and returns the same Service on a repeat call. Unregistered types
 * asked for through Create, and registered events asked for through GetInstance, are both expected
 * to throw TypeNotRegistered.
 */
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Exceptions;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Utilities.Annotations;
using Xunit;

namespace Dalnodex.Tests
{
    public class ContextTests
    {
        public class Dependency
        {
        }

        public class Service
        {
            public Service(Dependency dependency)
            {
                this.Dependency = dependency;
            }

            public Dependency Dependency { get; }

            [Inject]
            public OnSpeedChanged SpeedEvent { get; set; }

            /// <summary>
            /// OnLoopPlayed is never added in TestContext, so the test expects this property to
            /// stay null rather than make Create fail.
            /// </summary>
            [Inject]
            public OnLoopPlayed UnregisteredEvent { get; set; }
        }

        private class TestContext : Context
        {
            public TestContext()
            {
                this.AddSingleton<Service>();
                this.AddSingleton<Dependency>();
                this.AddEvent<OnSpeedChanged>();
            }
        }

        [Fact]
        public void CreateBuildsConstructorArgumentsAndInjectsRegisteredEvents()
        {
            var context = new TestContext();

            Service service = context.Create<Service>();

            Assert.Same(context.GetInstance<Dependency>(), service.Dependency);
            // Assert.Same shows an event added with AddEvent is one shared instance per context:
            // the object Create returns is the one injected into Service.
            Assert.Same(context.Create<OnSpeedChanged>(), service.SpeedEvent);
            Assert.Null(service.UnregisteredEvent);
            Assert.Same(service, context.Create<Service>());
        }

        [Fact]
        public void UnregisteredTypesAndEventsThroughGetInstanceThrow()
        {
            var context = new TestContext();

            Assert.Throws<TypeNotRegistered>(() => context.Create<OnLoopPlayed>());
            // An event registered with AddEvent still counts as unregistered for GetInstance; only
            // Create hands it out.
            Assert.Throws<TypeNotRegistered>(() => context.GetInstance<OnSpeedChanged>());
        }
    }
}
