using Xunit;

using Zenrorel.Core;

namespace Zenrorel.Tests
{
	public class SingletonTests
	{
		[Fact]
		public void OneInstanceAndNoneAfterDestroy()
		{
			Counter counter = Counter.Instance;
			Assert.Same(counter, Counter.Instance);
			Assert.Equal("Counter", counter.gameObject.name);

			counter.Destroy();

			Assert.True(Counter.IsDestroyed);
			Assert.Null(Counter.Instance);
		}

		/// <summary>
		/// A singleton of the test's own type; Destroy does what Unity does when the object goes.
		/// </summary>
		private class Counter : Singleton<Counter>
		{
			public void Destroy()
			{
				OnDestroy();
			}
		}
	}
}
