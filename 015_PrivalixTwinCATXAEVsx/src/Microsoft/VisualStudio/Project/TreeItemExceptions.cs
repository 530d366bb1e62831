/*
 * Two exception types that carry the HRESULT and the inputs of a failed hierarchy or solution
 * call, so a handler can see which name or project reference failed and against which object.
 * Neither passes a message to the base class, so the details live only in the properties.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class ParseCanonicalNameException : ApplicationException
    {
        public ParseCanonicalNameException(IVsHierarchy sourceHierarchy, string canonicalName, int hr)
        {
            HRESULT = hr;
            SourceHierarchy = sourceHierarchy;
            CanonicalName = canonicalName;
        }

        public int HRESULT { get; private set; }
        public string CanonicalName { get; private set; }
        public IVsHierarchy SourceHierarchy { get; private set; }
    }
    
    public class GetItemOfProjrefException : ApplicationException
    {
        public GetItemOfProjrefException(IVsSolution solution, string projectRef, int hr)
        {
            HRESULT = hr;
            VsSolution = solution;
            ProjectRef = projectRef;
        }

        public int HRESULT { get; private set; }
        public string ProjectRef { get; private set; }
        public IVsSolution VsSolution { get; private set; }
    }
}
