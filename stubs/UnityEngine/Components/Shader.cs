// Stand-in for UnityEngine's Shader (engine not available here): a blank asset with a name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly List<string> s_PropertyNames = new List<string>();

        // Any name answers a blank shader of that name (the same one each time).
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        // The same id for the same name, for the whole run.
        public static int PropertyToID(string name)
        {
            name = name ?? "";
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
            {
                id = s_PropertyNames.Count + 1;
                s_PropertyNames.Add(name);
                s_PropertyIds[name] = id;
            }
            return id;
        }
    }
}
