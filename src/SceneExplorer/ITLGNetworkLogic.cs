/*
 * A transport's side of the connection (host or client): connect a manager at an end point,
 * disconnect it, and do the work of one frame.
 */
using System;
using System.Collections.Generic;

namespace SceneExplorer
{
	public interface ITLGNetworkLogic
	{
		void Connect( List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint,
					Action onSuccess, Action onFailure, Func<string> unhandledBehaviorResponse );

		void Disconnect( List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint,
					Action onSuccess, Action onFailure );

		void UpdateNetwork( List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint );
	}
}
