/*
 * Turns an input-source target definition into a Source object; only IoT file input targets are
 * supported, so Compatible checks for that type and CreateSource builds an IotFileSource from it.
 */
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Analytics.DataScout
{
    public static class SourceFactory
    {
        public static Source CreateSource(TargetDefinition_InputSource target)
        {
            if (Compatible(target))
            {
                TargetDefinition_IotFileInputSource t = target as TargetDefinition_IotFileInputSource;
                if (t != null)
                {
                    return new IotFileSource(t);
                }
            }
            // Null stands for an unsupported or null target, so callers must check the result.
            return null;
        }

        public static bool Compatible(TargetDefinition_InputSource target)
        {
            if (target is TargetDefinition_IotFileInputSource)
            {
                return true;
            }
            return false;
        }
    }
}
