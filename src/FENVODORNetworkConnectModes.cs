/*
 * Connection mode of a scene explorer network manager.
 */
public enum FENVODORNetworkConnectModes {
	None
}
