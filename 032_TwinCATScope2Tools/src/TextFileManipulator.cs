/*
 * Replaces text in a file line by line, copying it into a fixed-name temporary file beside the
 * original and swapping that copy in only when some line changed.
 */
using System;
using System.Linq;
using System.IO;

namespace TwinCAT.Scope2.Tools
{
    public static class TextFileManipulator
    {
        public static int ReplaceText( String fileName, String searchText, String replaceText )
        {
            // Counts matching lines, not occurrences: a line holding the search text three times
            // adds one.
            int cntAppearance = 0;
            FileInfo f = new FileInfo(fileName);
            // Returning -1 for a missing file keeps it apart from 0, which means no line matched.
            if (!f.Exists)
            { return -1;}

            String tmpFilename = f.DirectoryName+ Path.DirectorySeparatorChar + "TextFileManipulator_ReplaceText.txt";
            FileStream fs = File.Create(tmpFilename);
            StreamReader sr = new StreamReader(fileName);
            StreamWriter sw = new StreamWriter(fs);
            try
            {
                String s;
                while ((s = sr.ReadLine()) != null)
                {
                    if (s.Contains(searchText))
                    {
                        cntAppearance++;
                        String t = s.Replace(searchText, replaceText);
                        sw.WriteLine(t);
                        continue;
                    }
                    sw.WriteLine(s);
                }
            }
            finally
            {
                sr.Close();
                sw.Close();
            }
            // Both streams are closed by now, so the original can be deleted and the temporary
            // file moved into its name.
            if (cntAppearance > 0)
            {
                File.Delete(fileName);
                File.Move(tmpFilename, fileName);
            }
            else
            {
                File.Delete(tmpFilename);
            }
            return cntAppearance;
        }
    }
}
