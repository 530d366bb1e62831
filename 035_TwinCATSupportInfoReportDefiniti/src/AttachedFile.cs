/*
 * Holds a file's public name and internal name, plus a flag set only by the two-argument
 * constructor.
 */
namespace TwinCAT.SupportInfoReport.Definition
{
    public class AttachedFile 
    {
        /// <summary>
        /// Single-name form: the internal name equals the public name and IsRemote is false.
        /// </summary>
        public AttachedFile (string file)
        {
            this.PublicFile = file;
            this.IsRemote = false;
            this.InternFile = this.PublicFile;
        }
        /// <summary>
        /// Two-name form always sets IsRemote true, even if both names are equal.
        /// </summary>
        public AttachedFile (string pubFile, string internFile)
        {
            this.PublicFile = pubFile;
            this.IsRemote = true;
            this.InternFile = internFile;
        }
        public string PublicFile { get; private set; }
        internal bool IsRemote { get; private set; }
        public string InternFile { get; private set; }

        /// <summary>
        /// Returns only the public name, never the internal one.
        /// </summary>
        public override string ToString()
        {
            return PublicFile;
        }

    }
}
