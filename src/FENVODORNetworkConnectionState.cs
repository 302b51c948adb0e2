/*
 * Connection state of a scene explorer network manager.
 */
public enum FENVODORNetworkConnectionState {
	Disconnected
}
