// Stand-in for Prime31's Facebook plugin: a graph request for "me" answers with the signed-in user
// of the OpenKit stand-in's setting, or an error when nobody is signed in.
using System;
using System.Collections.Generic;
using OpenKit;

namespace Prime31
{
	public enum HTTPVerb { GET }
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public void graphRequest(string graphPath, Prime31.HTTPVerb httpMethod, Action<string, object> completionHandler)
	{
		OKUser user = SignedInUser.Current;
		if (user == null || !graphPath.StartsWith("me")) { completionHandler("no Facebook user is signed in", null); return; }
		completionHandler(null, new Dictionary<string, object> { { "id", user.FBUserID }, { "name", user.UserNick } });
	}
}
