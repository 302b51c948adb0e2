/*
 * Keeps one queue of outgoing commands and, for each network manager, a table of callbacks keyed
 * by command name. SendCommand only appends to the queue, and a sender drains it one command per
 * GetCommandToSend call. ReceiveCommand finds the callback for the incoming command name and hands
 * it to m_manager to run on the main thread. For that to work, m_manager must be set and the
 * callbacks registered before commands arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SceneExplorer
{
	// This class handles the logic of sending and receiving commands
	public class ExampleCommandHandlerCommon
	{
		// Class Data

		// The scene explorer NetworkManager
		// This is used to queue function calls on the main thread
		internal SceneExplorerNetworkManager m_manager;

		// This is the data structure for holding outgoing commands:
		private List<KeyValuePair<ITLGNetworkManager, Command>> m_outgoingCommands = new List<KeyValuePair<ITLGNetworkManager, Command>>();

		// This is the data structure for connected clients
		protected List<ClientDetails> m_clients = new List<ClientDetails>();

		// This is the data structure mapping a command to a method
		// The key is the network manager, then the name of the command
		// The value is a Method that can be used to process the command
		private Dictionary<ITLGNetworkManager, Dictionary<string, Action<Command>>> m_actionMap = new Dictionary<ITLGNetworkManager, Dictionary<string, Action<Command>>>();

		// Constructors

		// Constructor
		public ExampleCommandHandlerCommon()
		{

		}

		// Implement Command Handler

		// Function to allow call backs to find out what the list of connected clients is
		public List<ClientDetails> GetClients()
		{
			// Returns the live list, not a copy, so a caller's changes are seen by the handler.
			return m_clients;
		}

		// This function sends a command
		public void SendCommand( ITLGNetworkManager manager, Command command )
		{
			// Add Command to Post Queue
			KeyValuePair<ITLGNetworkManager, Command> commandPair = new KeyValuePair<ITLGNetworkManager, Command>( manager, command );
			lock( m_outgoingCommands )
			{
				m_outgoingCommands.Add( commandPair );
			}
		}

		// This function returns the next Command from the Queue to be sent to the named Host
		public Command GetCommandToSend( ITLGNetworkManager manager, string uid )
		{
			// Step through all the list items looking for commands addressed for the named host
			lock( m_outgoingCommands )
			{
				for( int i = 0; i < m_outgoingCommands.Count; i++ )
				{
					KeyValuePair<ITLGNetworkManager, Command> pair = m_outgoingCommands[i];
					// Managers are compared by reference, so a command goes only to the exact instance
					// it was queued for.
					if( pair.Key == manager )
					{
						// An empty or null uid takes this manager's first queued command whatever its
						// uid; otherwise commands for other uids are skipped and stay queued.
						if( !string.IsNullOrEmpty(uid) )
						{
							if( !m_outgoingCommands[i].Value.uid.Equals(uid) )
							{
								continue;
							}
						}
						// Remove and return the Command
						Command command = m_outgoingCommands[i].Value;
						// For example, with entries (A, x), (B, none), (A, y) as manager and uid, a
						// call for A with uid y returns the third entry and leaves the first two in
						// order.
						m_outgoingCommands.RemoveAt(i);
						return command;
					}
				}
			}
			return null;
		}

		// Receive Command
		public void ReceiveCommand( ITLGNetworkManager manager, Command receiveCommand )
		{
			// Check for Matching Method
			if( m_actionMap.ContainsKey(manager) == true )
			{
				// Find Named Method
				Dictionary<string, Action<Command>> methodDict = m_actionMap[manager];
				if( methodDict != null )
				{
					if( methodDict.ContainsKey(receiveCommand.command) == true )
					{
						Action<Command> method = methodDict[receiveCommand.command];
						// A name registered with a null handler is consumed silently: nothing runs
						// and the unknown-command log is not written.
						if( method != null )
						{
							// Add Command to Incoming Command List
							m_manager.WaitForMainThread(method, receiveCommand);
						}
						return;
					}
				}
			}
			// Reached when the manager has no table or the name is not registered, and the command
			// is dropped after logging.
			Debug.Log(string.Format("ExampleCommandHandlerCommon: Unknown {0} ReceiveCommand: {1}", this.GetType(), receiveCommand.command));
		}

		// This function removes all existing command method registrations
		public void UnregisterCommands( ITLGNetworkManager manager )
		{
			// Clears the table for every manager, so no callback runs until registered again.
			m_actionMap.Clear();
		}

		/// <summary>
		/// Removes only the entry for this name. A missing manager or name does nothing, and the
		/// manager's table stays even when it becomes empty.
		/// </summary>
		public void UnregisterCommand( ITLGNetworkManager manager, string type, Action<Command> handler )
		{
			if (m_actionMap.ContainsKey(manager) == true)
			{
				Dictionary<string, Action<Command>> methodDict = m_actionMap[manager];
				if (methodDict != null)
				{
					if (methodDict.ContainsKey(type) == true)
					{
						methodDict.Remove(type);
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		// This function registers for a method callback
		public void RegisterCommand( ITLGNetworkManager manager, string type, Action<Command> handler )
		{
			// Each manager and name maps to one callback, so registering the same name again
			// replaces the earlier one rather than adding a second.
			if( m_actionMap.ContainsKey(manager) == true )
			{
				// Find Method by Type
				Dictionary<string, Action<Command>> methodDict = m_actionMap[manager];
				if( methodDict == null )
				{
					methodDict = new Dictionary<string, Action<Command>>();
					methodDict[type] = handler;

					// Replace Map
					m_actionMap[manager] = methodDict;
				}
				else
				{
					methodDict[type] = handler;
				}
			}
			else
			{
				// Setup new Dictionary
				Dictionary<string, Action<Command>> methodDict = new Dictionary<string, Action<Command>>();
				methodDict[type] = handler;
				m_actionMap[manager] = methodDict;
			}
		}

		// Local class to handle client information
		public class ClientDetails
		{
			// Class Data
			
			// A unique identifier for a game session - can be the same as a devices unique id
			public string m_uid = String.Empty;
			
			// The last time a message was received from the user
			public DateTime m_lastSeen = DateTime.MinValue;
			
			// Constructors
			
			// Constructor
			public ClientDetails()
			{
				
			}

			// Implementation
			public override bool Equals (object obj)
			{
				// Two entries are equal when their uids match and m_lastSeen is ignored, so
				// lookups such as Contains or Remove find a client by uid alone.
				if (obj is ClientDetails)
				{
					return (obj as ClientDetails).m_uid.Equals(m_uid);
				}

				return false;
			}
			public override int GetHashCode ()
			{
				// Hashes the uid only, which keeps the hash in line with Equals.
				return m_uid.GetHashCode ();
			}
		}

	}
}
