using System;
using System.Reflection;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Marks an assembly as a beta version; the about dialog lists such assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class BetaVersionAttribute : Attribute
    {
        /// <summary>
        /// True when any assembly loaded in the current application domain is marked beta.
        /// </summary>
        public static bool isBetaAppDomain()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (isAssemblyBeta(assembly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the assembly carries the BetaVersion attribute.
        /// </summary>
        public static bool isAssemblyBeta(Assembly a_assembly)
        {
            try
            {
                return a_assembly.IsDefined(typeof(BetaVersionAttribute), false);
            }
            catch (Exception)
            {
                // An assembly whose attribute types cannot be loaded is not one of ours.
                return false;
            }
        }
    }
}
