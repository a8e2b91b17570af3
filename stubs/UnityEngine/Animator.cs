// Stand-in for the Unity engine: Animator (Mecanim) as a data holder. Nothing is posed and there is
// no state machine: the parameters scripts set are kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }
    }
}
