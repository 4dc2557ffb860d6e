// Stand-in host: each start of the app gets its own load context, so the app's statics begin anew
// (as a new process on the phone would); the phone stand-in (Microsoft.Phone) is shared with the host.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace PhoneHost
{
    public sealed class AppLoadContext : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string strPath = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            if (name.Name == "Microsoft.Phone" || !File.Exists(strPath))
            {
                return null;
            }
            return LoadFromAssemblyPath(strPath);
        }
    }
}
