// Stand-in for UnityEngine.SocialPlatforms (Unity engine): the local-user interface that sign-in services hand out.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
