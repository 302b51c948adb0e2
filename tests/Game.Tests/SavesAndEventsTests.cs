/*
 * Checks that PlayerPrefsSerializer.Load gives null for a key that was never saved, and checks the
 * Messenger event classes for zero to three typed arguments. Listeners hear their broadcasts in
 * order and hear nothing once removed. A broadcast with no listener throws unless
 * DONT_REQUIRE_LISTENER is passed. After the first listener is added under an event name, adding
 * or broadcasting with another argument type fails, and so does removing a listener from an event
 * name that was never used. MessengerTests doesn't derive from EngineTest and reaches the
 * messenger only through static calls, so each test gets unique event names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayerPrefsSerializerTests : EngineTest
	{

		[Fact]
		public void MissingKeyLoadsAsNull()
		{
			Assert.Null(PlayerPrefsSerializer.Load("never-saved"));
		}
	}

	public class MessengerTests
	{
		/// <summary>
		/// The "N" format gives the GUID as 32 hex digits without hyphens. "e0" becomes "e0"
		/// followed by those digits, which no other test can reuse.
		/// </summary>
		static string Unique(string name) { return name + Guid.NewGuid().ToString("N"); }

		[Fact]
		public void ListenersWithNoneToThreeArgumentsHearTheirBroadcastUntilRemoved()
		{
			string e0 = Unique("e0"), e1 = Unique("e1"), e2 = Unique("e2"), e3 = Unique("e3");
			var heard = new List<string>();
			Callback c0 = () => heard.Add("none");
			Callback<int> c1 = a => heard.Add("one " + a);
			Callback<int, string> c2 = (a, b) => heard.Add("two " + a + b);
			Callback<int, string, bool> c3 = (a, b, c) => heard.Add("three " + a + b + c);
			Messenger.AddListener(e0, c0);
			Messenger<int>.AddListener(e1, c1);
			Messenger<int, string>.AddListener(e2, c2);
			Messenger<int, string, bool>.AddListener(e3, c3);

			Messenger.Broadcast(e0);
			Messenger<int>.Broadcast(e1, 1);
			Messenger<int, string>.Broadcast(e2, 2, "x");
			Messenger<int, string, bool>.Broadcast(e3, 3, "y", true);
			// Each callback concatenates its arguments, and a bool true prints as "True", hence
			// "three 3yTrue". The order shows each broadcast reaching its listener synchronously.
			Assert.Equal(new[] { "none", "one 1", "two 2x", "three 3yTrue" }, heard);

			Messenger.RemoveListener(e0, c0);
			Messenger<int>.RemoveListener(e1, c1);
			Messenger<int, string>.RemoveListener(e2, c2);
			Messenger<int, string, bool>.RemoveListener(e3, c3);
			// The mode keeps these broadcasts from failing now that no listener remains. The count
			// staying at four proves the removed callbacks were not called.
			Messenger.Broadcast(e0, MessengerMode.DONT_REQUIRE_LISTENER);
			Messenger<int>.Broadcast(e1, 1, MessengerMode.DONT_REQUIRE_LISTENER);
			Assert.Equal(4, heard.Count);
		}

		[Fact]
		public void ABroadcastNobodyHearsFailsOnlyWhenAListenerIsRequired()
		{
			string e = Unique("nobody");
			// Only the name of the exception type is checked. The same broadcast then passes once
			// a listener is no longer required.
			var error = Assert.ThrowsAny<Exception>(() => Messenger<string>.Broadcast(e, "x"));
			Assert.Equal("BroadcastException", error.GetType().Name);
			Messenger<string>.Broadcast(e, "x", MessengerMode.DONT_REQUIRE_LISTENER);
		}

		[Fact]
		public void MismatchedSignaturesAndUnknownListenersAreErrors()
		{
			string e = Unique("sig");
			// The int listener fixes the argument type for this event name. Each of the three
			// failures below is checked by its exception type name.
			Messenger<int>.AddListener(e, a => { });

			Assert.Equal("ListenerException", Assert.ThrowsAny<Exception>(() => Messenger<string>.AddListener(e, s => { })).GetType().Name);
			Assert.Equal("BroadcastException", Assert.ThrowsAny<Exception>(() => Messenger<string>.Broadcast(e, "x")).GetType().Name);
			Assert.Equal("ListenerException", Assert.ThrowsAny<Exception>(() => Messenger.RemoveListener(Unique("unknown"), () => { })).GetType().Name);
		}
	}
}
