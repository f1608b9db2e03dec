/*
 * Tests the Zenrorel.Net request types: values added through ServerRequestData's chained Add
 * methods are read back through the IServerData getters, and a caller's ServerRequest subclass
 * chains SetAttribute while keeping its service id. The assembly attribute turns off parallel runs
 * for every test class in the assembly, since the UnityEngine types keep their page and scene in
 * static fields.
 */
using System;
using System.Collections.Generic;

using Xunit;

using Zenrorel.Net;

// The UnityEngine stand-in's page and scene are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenrorel.Tests
{
	public class NetTests
	{
		[Fact]
		public void ChainedAddsReadBackThroughTheGetters()
		{
			// The same item goes in both alone and inside a list, so both getters should reach
			// "sword".
			IServerRequestData item = new ServerRequestData().AddString("identifier", "sword");
			IServerData data = new ServerRequestData()
				.AddNumber("level", 7)
				.AddString("name", "ada")
				.AddStringList("tags", new List<string> { "a", "b" })
				.AddObject("item", item)
				.AddObjectList("items", new List<IServerRequestData> { item });

			Assert.Equal(7, data.GetInt("level"));
			Assert.Equal("ada", data.GetString("name"));
			Assert.Equal(new[] { "a", "b" }, data.GetStringList("tags"));
			Assert.Equal("sword", data.GetObject("item").GetString("identifier"));
			Assert.Equal("sword", Assert.Single(data.GetObjectList("items")).GetString("identifier"));
			// Asking for a string list as an object list is expected to give null rather than
			// throw.
			Assert.Null(data.GetObjectList("tags"));
			Assert.True(data.ContainsKey("items"));
			Assert.False(data.ContainsKey("missing"));
			// A missing key throws KeyNotFoundException from the getters, while ContainsKey just
			// returns false.
			Assert.Throws<KeyNotFoundException>(() => data.GetString("missing"));
			// Adding the same key twice is expected to throw ArgumentException instead of
			// overwriting.
			Assert.Throws<ArgumentException>(() => new ServerRequestData().AddString("k", "a").AddString("k", "b"));
		}

		[Fact]
		public void ServerRequestChainsAttributesAndKeepsItsServiceId()
		{
			// SetAttribute returns the type argument ScoreRequest, so chaining keeps the subclass
			// type.
			ScoreRequest request = new ScoreRequest("scores.submit").SetAttribute("score", 120).SetAttribute("player", "ada");

			Assert.Equal("scores.submit", request.ServiceId);
			Assert.Equal(120, request.Data["score"]);
			Assert.Equal("ada", request.Data["player"]);
		}

		/// <summary>
		/// A caller's own service request type, as the library's caller hands it in.
		/// </summary>
		private class ScoreRequest : ServerRequest<ScoreRequest, IServerResponse>
		{
			public ScoreRequest(string serviceId) : base(serviceId)
			{
			}

			/// <summary>
			/// Left empty because the test checks only construction and attributes and never sends.
			/// </summary>
			public override void Send(Action<IServerResponse> response)
			{
			}
		}
	}
}
