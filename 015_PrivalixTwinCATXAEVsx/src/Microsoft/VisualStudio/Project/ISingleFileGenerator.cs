/*
 * Contract for running a generator on one document, given as a string.
 */
namespace Microsoft.VisualStudio.Project
{
    public interface ISingleFileGenerator
    {
        void RunGenerator(string document);
    }
}
