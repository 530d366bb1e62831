using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace TwinCAT.Measurement.FilterDesigner
{
    public class HelperPlc
    {

        /// <summary>
        /// Every placeholder built here ends with this text between dollar signs, so a placeholder
        /// cannot match code or comment text unless that text already contains the same suffix.
        /// </summary>
        private static string TokenNumber = "B739316D.317ED8BC7AFA";
        //Changes the Boolean of the checked itemIndex(nmb) StructList entry
        public static STFilterPlc checkElementOfListStruct(STFilterPlc inputStruct, int nmb, bool newBoolean)
        {
            STFilterPlc modInputStruct = inputStruct;
            if (nmb < modInputStruct.ListSTFilterTokens.Count)
            {
                // A struct is copied by value, but the list of tokens is shared with the caller's
                // value, so the change is also seen through inputStruct. An out-of-range index
                // returns the input unchanged.
                modInputStruct.ListSTFilterTokens[nmb] = new STFilterTokens(modInputStruct.ListSTFilterTokens[nmb].sToken, modInputStruct.ListSTFilterTokens[nmb].sOldText, newBoolean, modInputStruct.ListSTFilterTokens[nmb].sAffectedSnippet, modInputStruct.ListSTFilterTokens[nmb].stIIRType,
                        modInputStruct.ListSTFilterTokens[nmb].nTokenNmb, modInputStruct.ListSTFilterTokens[nmb].arrayNameA, modInputStruct.ListSTFilterTokens[nmb].arrayNameB, modInputStruct.ListSTFilterTokens[nmb].arrayNameSos, modInputStruct.ListSTFilterTokens[nmb].tokenArrayList);
            }
            return modInputStruct;
        }

        /// <summary>
        /// The lists are copied, but dictComment and every tokenArrayList are still shared between
        /// the original and the copy.
        /// </summary>
        public static List<STFilterPlc> CopySTFilterPlc(List<STFilterPlc> original)
        {
            List<STFilterPlc> copy = new List<STFilterPlc>();
            // Copy each entry in the original list.
            foreach (STFilterPlc orgEntry in original)
            {
                STFilterPlc newSTFilterPlc = new STFilterPlc
                {
                    dictComment = orgEntry.dictComment,
                    sFilename = orgEntry.sFilename,
                    sNodeName = orgEntry.sNodeName,
                    tokenizedText = orgEntry.tokenizedText,
                    originalText = orgEntry.originalText
                };
                List<STFilterTokens> ListSTFilterTokensTmp = new List<STFilterTokens>();
                foreach (STFilterTokens orgEntryToken in orgEntry.ListSTFilterTokens)
                {
                    STFilterTokens newSTFilterTokens = new STFilterTokens
                    {
                        bChecked = orgEntryToken.bChecked,
                        sAffectedSnippet = orgEntryToken.sAffectedSnippet,
                        sOldText = orgEntryToken.sOldText,
                        sToken = orgEntryToken.sToken,
                        stIIRType = orgEntryToken.stIIRType,
                        nTokenNmb = orgEntryToken.nTokenNmb,
                        arrayNameA = orgEntryToken.arrayNameA,
                        arrayNameB = orgEntryToken.arrayNameB,
                        arrayNameSos = orgEntryToken.arrayNameSos,
                        tokenArrayList = orgEntryToken.tokenArrayList
                    };
                    ListSTFilterTokensTmp.Add(newSTFilterTokens);
                }
                newSTFilterPlc.ListSTFilterTokens = ListSTFilterTokensTmp;
                copy.Add(newSTFilterPlc);
            }
            return copy;
        }

        public static List<STFilterPlc> ExtractFileListWithStruct(string path)
        {
            List<STFilterPlc> listPlc = new List<STFilterPlc>();
            Dictionary<string, string> filesAndNodesToScan = new Dictionary<string, string>();
            Match matchA;
            Match matchB;
            //TcGVL/GVL/Declaration
            //TcPOU/POU/Declaration
            foreach (string fname in Directory.GetFiles(path, "*.Tc*", SearchOption.AllDirectories))
            {
                // The extension test is case sensitive, so a file ending in ".tcpou" is skipped.
                if (string.Equals(Path.GetExtension(fname), ".TcPOU"))
                {
                    filesAndNodesToScan.Add(fname, "/TcPlcObject/POU/Declaration");
                }
                if (string.Equals(Path.GetExtension(fname), ".TcGVL"))
                {
                    filesAndNodesToScan.Add(fname, "/TcPlcObject/GVL/Declaration");
                }
            }

            matchA = null;
            matchB = null;

            string pattStruct = @"\bST_FTR_IIRSpec\b";// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
            string pattCoeff = @"\bST_FTR_IIRCoeff\b"; // only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
            string pattSos = @"\bST_FTR_IIRSos\b"; // only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)

            //starts the scanning of the files
            foreach (KeyValuePair<string, string> file in filesAndNodesToScan)
            {
                Dictionary<string, string> dictComment = new Dictionary<string, string>();
                string node = file.Value;
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external entities or DTDs.
                doc.XmlResolver = null;
                doc.Load(file.Key);
                XmlNode myNode = doc.SelectSingleNode(node);
                if (myNode != null)
                {
                    string copyText = myNode.InnerXml;
                    //don't go if the text is empty
                    if (!string.IsNullOrEmpty(copyText))
                    {
                        Match match = Regex.Match(copyText, pattStruct);
                        matchA = Regex.Match(copyText, pattCoeff);
                        matchB = Regex.Match(copyText, pattSos);
                        //check if one of the 3 structs is in this .tcPOU or .tcGVL File
                        if (match.Success || matchA.Success || matchB.Success)
                        {
                            //removes the comments inside these files
                            string outputTxt = RemoveAllComments(copyText, dictComment);
                            match = Regex.Match(outputTxt, pattStruct);
                            matchA = Regex.Match(outputTxt, pattCoeff);
                            matchB = Regex.Match(outputTxt, pattSos);
                            //check if one of the 3 structs is in this .tcPOU or .tcGVL File -> now without the comments
                            if (match.Success || matchA.Success || matchB.Success)
                            {
                                STFilterPlc plcFile = default(STFilterPlc);
                                plcFile.sFilename = file.Key;
                                plcFile.sNodeName = file.Value;
                                plcFile.dictComment = dictComment;
                                // outputTxt is passed by ref and comes back with both struct and
                                // array tokens, and that is the text stored as tokenizedText.
                                List<STFilterTokens> listStructPattern = ScanFilterSpecs(ref outputTxt);
                                plcFile.ListSTFilterTokens = listStructPattern;
                                plcFile.tokenizedText = outputTxt;
                                plcFile.originalText = copyText;
                                listPlc.Add(plcFile);
                            }
                        }
                    }
                }
            }
            return listPlc;
        }

        //search for the IIR structs and tokenizes them and their respective coeff arrays
        private static List<STFilterTokens> ScanFilterSpecs(ref string outputTxt)
        {
            List<STFilterTokens> structLines = new List<STFilterTokens>();
            int numbIter = 0;
            // Statements are split on ";", so a statement is the unit searched. A semicolon inside
            // a string literal would split that statement too. Comments were already replaced by
            // placeholders, so their semicolons do not count.
            string[] txtLines = outputTxt.Split(new string[] { ";" }, StringSplitOptions.None);
            string pattStruct = @"\bST_FTR_IIRSpec\b";// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
            string pattCoeff = @"\bST_FTR_IIRCoeff\b";// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
            string pattSos = @"\bST_FTR_IIRSos\b";// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)

            //look for the IIR structs and tokenize them to "replace" them later
            for (int iL = 0; iL < txtLines.Length; iL++)
            {
                if (Regex.Match(txtLines[iL], pattStruct).Success)
                {
                    Regex rgx = new Regex(@"\bST_FTR_IIRSpec\b");// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
                    // The split limit of 2 keeps only the text after the first whole-word type
                    // name. That tail is what gets replaced, so an initializer after the type is
                    // stored in sOldText and restored when the item is not checked.
                    string[] listPlusComment = rgx.Split(txtLines[iL], 2);
                    STFilterTokens newItem = default(STFilterTokens);
                    newItem.tokenArrayList = new List<StTokenInfoArray>();
                    // One counter is shared by all three struct types, so each token number is
                    // unique within a file. For example, a Spec, then a Coeff, then a Sos give
                    // $REP0…$, $REP1…$ and $REP2…$.
                    newItem.sToken = "$REP" + numbIter.ToString() + "LACED_" + TokenNumber + "$";
                    newItem.sOldText = listPlusComment[1];
                    listPlusComment[1] = newItem.sToken;//replace the old text with the token
                    txtLines[iL] = string.Join("ST_FTR_IIRSpec", listPlusComment);
                    newItem.sAffectedSnippet = txtLines[iL];
                    newItem.bChecked = false;
                    newItem.stIIRType = EStructType.ST_FTR_IIRSpec;
                    newItem.nTokenNmb = numbIter;
                    structLines.Add(newItem);
                    numbIter++;
                }
                // The three checks are not exclusive. A statement that names two of the types is
                // split again after the first token is inserted, and the second item's sOldText
                // then holds the first token.
                if (Regex.Match(txtLines[iL], pattCoeff).Success)
                {
                    Regex rgx = new Regex(@"\bST_FTR_IIRCoeff\b");// only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
                    string[] listPlusComment = rgx.Split(txtLines[iL], 2);
                    STFilterTokens newItem = default(STFilterTokens);
                    newItem.tokenArrayList = new List<StTokenInfoArray>();
                    newItem.sToken = "$REP" + numbIter.ToString() + "LACED_" + TokenNumber + "$";
                    newItem.sOldText = listPlusComment[1];
                    listPlusComment[1] = newItem.sToken;//replace the old text with the token
                    txtLines[iL] = string.Join("ST_FTR_IIRCoeff", listPlusComment);
                    newItem.sAffectedSnippet = txtLines[iL];
                    newItem.bChecked = false;
                    newItem.stIIRType = EStructType.ST_FTR_IIRCoeff;
                    newItem.nTokenNmb = numbIter;
                    structLines.Add(newItem);
                    numbIter++;
                }
                if (Regex.Match(txtLines[iL], pattSos).Success)
                {
                    Regex rgx = new Regex(@"\bST_FTR_IIRSos\b"); // only takes lines where the ST_Type is included as a whole word(s. https://regexr.com/47jn1)
                    string[] listPlusComment = rgx.Split(txtLines[iL], 2);
                    STFilterTokens newItem = default(STFilterTokens);
                    newItem.tokenArrayList = new List<StTokenInfoArray>();
                    newItem.sToken = "$REP" + numbIter.ToString() + "LACED_" + TokenNumber + "$";
                    newItem.sOldText = listPlusComment[1];
                    listPlusComment[1] = newItem.sToken;//replace the old text with the token
                    txtLines[iL] = string.Join("ST_FTR_IIRSos", listPlusComment);
                    newItem.sAffectedSnippet = txtLines[iL];
                    newItem.bChecked = false;
                    newItem.stIIRType = EStructType.ST_FTR_IIRSos;
                    newItem.nTokenNmb = numbIter;
                    structLines.Add(newItem);
                    numbIter++;
                }
            }

            // Rejoining with ";" rebuilds the text exactly except for the replaced tails, because
            // the split kept empty entries.
            string outputTxtWTokens = string.Join(";", txtLines);

            //now look for the coeff arrays. It is done here because the arrays could be either above or below the struct definitions
            List<STFilterTokens> newStructLines = new List<STFilterTokens>();
            string tmpTxt = outputTxtWTokens;
            List<StTokenInfoArray> tokenArrayList = new List<StTokenInfoArray>();
            //first build a list of tokens of coefficent arrays, then iterate over the main structs(this could be done in the first loop over the lines, but if you do than it is more difficult to find arrays with conflicting names -> you would have to find the last value suffic
            foreach (STFilterTokens item in structLines)//iterate over the struct tokens to look for the struct in the code
            {
                // The type blocks run one after another on the same txtLines, so one statement can
                // hold more than one token. A token that is missing from the text is left out of
                // the returned list.
                if (tmpTxt.Contains(item.sToken))
                {
                    //iterate over the ST_FTR_IIRCoeff structs to get the sum of all A and B coeff Arrays. inorder to rename them to avoid duplicates in the code
                    if (item.stIIRType == EStructType.ST_FTR_IIRCoeff)
                    {
                        string ArrayA = "";
                        string ArrayB = "";
                        //look for the "ADR(Array)" text
                        getCoeffArrayNames(item.sOldText, ref ArrayA, ref ArrayB);
                        STFilterTokens modItem;
                        modItem = item;
                        // tmpTxt is passed forward from call to call, so later array searches see
                        // the placeholders written by earlier ones. That is how two filters that
                        // share one array get linked by the fallback path inside.
                        tmpTxt = ReplaceCoeffArrayByTokens(ref modItem, tmpTxt, ArrayA, "A", ref tokenArrayList);//A is the array name of the first parameter in the ST_FTR_IIRCoeff struct for each entry in the struct
                        tmpTxt = ReplaceCoeffArrayByTokens(ref modItem, tmpTxt, ArrayB, "B", ref tokenArrayList);//B is the array name of the second parameter in the ST_FTR_IIRCoeff struct for each entry in the struct
                        newStructLines.Add(modItem);//takes the modified tokens with the corresponding array names
                    }
                    //iterate over the ST_FTR_IIRSos structs to get their Sos coeff Arrays. inorder to rename them to avoid duplicates in the code
                    else if (item.stIIRType == EStructType.ST_FTR_IIRSos)
                    {
                        string ArraySos = "";
                        //look for the "ADR(Array)" text
                        getCoeffArrayNameSos(item.sOldText, ref ArraySos);
                        STFilterTokens modItem;
                        modItem = item;
                        tmpTxt = ReplaceCoeffArrayByTokens(ref modItem, tmpTxt, ArraySos, "Sos", ref tokenArrayList);
                        //Sos is the array name of the parameter in the ST_FTR_IIRSos struct for each entry in the struct
                        newStructLines.Add(modItem); //takes the modified tokens with the corresponding array names
                    }
                    else
                    {
                        newStructLines.Add(item);
                    }
                }
            }
            outputTxt = tmpTxt;
            return newStructLines;// returns the modified list
        }
        //searches for the ADR(IIRSpec) coeff arrayname in a formatted string
        private static void getCoeffArrayNameSos(string initString, ref string ArraySos)
        {
            string arrayNameSos = "";

            // Parameters are split on ",", so a single ADR(...) argument that contains a comma is
            // not found. If a name occurs more than once, the last match wins.
            string[] strFType = initString.Split(new string[] { "," }, StringSplitOptions.None);
            string pattCoeffSos = @"\bpCoefficientArrayAdr_Sos\b";
            for (int i = 0; i < strFType.Length; i++)
            {
                string ftypeEntry = strFType[i];
                Match match = Regex.Match(ftypeEntry, pattCoeffSos);
                if (match.Success)
                {
                    // The lazy match stops at the first ")". For example, "ADR(aB[0])" gives
                    // "aB[0]" after trimming.
                    string patternbrackets = @"ADR\((.*?)\)";
                    match = Regex.Match(ftypeEntry, patternbrackets);
                    if (match.Success == true)
                    {
                        arrayNameSos = roundedBrackets(match.Value);
                        arrayNameSos = arrayNameSos.Trim();
                    }
                }
            }
            ArraySos = arrayNameSos;
            return;
        }

        //searches for the ADR(IIRCoeff) arrayname depending on the first parameter (A or B) in a formatted string
        private static void getCoeffArrayNames(string initString, ref string ArrayA, ref string ArrayB)
        {
            //here it iterates over each(double) line that contains a coeff array -> splits arrayContent and arrayName by '='-char.
            string arrayNameA = "";
            string arrayNameB = "";

            string[] strFType = initString.Split(new string[] { "," }, StringSplitOptions.None);
            string pattCoeffA = @"\bpCoefficientArrayAdr_A\b";
            string pattCoeffB = @"\bpCoefficientArrayAdr_B\b";
            for (int i = 0; i < strFType.Length; i++)
            {
                string ftypeEntry = strFType[i];
                Match match = Regex.Match(ftypeEntry, pattCoeffA);
                if (match.Success)
                {
                    string patternbrackets = @"ADR\((.*?)\)";
                    match = Regex.Match(ftypeEntry, patternbrackets);
                    if (match.Success == true)
                    {
                        arrayNameA = roundedBrackets(match.Value);
                        arrayNameA = arrayNameA.Trim();
                    }
                }
                match = Regex.Match(ftypeEntry, pattCoeffB);
                if (match.Success)
                {
                    string patternbrackets = @"ADR\((.*?)\)";
                    match = Regex.Match(ftypeEntry, patternbrackets);
                    if (match.Success == true)
                    {
                        arrayNameB = roundedBrackets(match.Value);
                        arrayNameB = arrayNameB.Trim();
                    }
                }
            }
            ArrayA = arrayNameA;
            ArrayB = arrayNameB;
            return;
        }
        //returns the text between round brackets
        private static string roundedBrackets(string input)
        {
            string patternbrackets = @"\((.*?)\)";
            string tmp = "";
            Match mtch2 = Regex.Match(input, patternbrackets);
            if (mtch2.Success)
            {
                tmp = mtch2.Value;
                tmp = tmp.Replace("(", "").Replace(")", "");
                return tmp;
            }
            return tmp;
        }
        //removes the arraycontent and replaces it with a Token in the entry of the main struct
        private static string ReplaceCoeffArrayByTokens(ref STFilterTokens itemTokenParent, string modText, string ArrayName, string typeAB, ref List<StTokenInfoArray> tokenArrayList)
        {

            //here it iterates over each line that contains a coeff array -> splits arrayContent and arrayName by '='-char.
            string[] txtLines = modText.Split(new string[] { ";" }, StringSplitOptions.None);
            string regexexp = "";
            if (typeAB == "A")
                itemTokenParent.arrayNameA = ArrayName;
            if (typeAB == "B")
                itemTokenParent.arrayNameB = ArrayName;
            if (typeAB == "Sos")
                itemTokenParent.arrayNameSos = ArrayName;
            if (!String.IsNullOrEmpty(ArrayName))
            {
                int numFound = 0;

                // ArrayName goes into the pattern without escaping, so a name with brackets or
                // dots is read as regex syntax. Only the first statement that matches is
                // tokenised, because of the break.
                regexexp = "\\b" + ArrayName + "\\b";
                // only takes lines where the ArrayName is included as a whole word(s. https://regexr.com/47jn1)
                for (int iL = 0; iL < (txtLines.Length); iL++)//iterate over all lines
                {
                    string line = txtLines[iL];
                    if (Regex.Match(line, regexexp).Success)
                    {
                        //extract the content of the array behind the ArrayName
                        StTokenInfoArray tokenedArray = default(StTokenInfoArray);
                        tokenedArray.arrayName = ArrayName;
                        tokenedArray.arrayTypeAB = typeAB;
                        // This splits on every match. listPlusContent[1] is only the part between
                        // the first and second occurrence of the name, and joining the parts back
                        // rebuilds the rest.
                        string[] listPlusContent = Regex.Split(line, regexexp);
                        tokenedArray.oldText = listPlusContent[1];
                        //extract the token from the main ST_FTR_IIRCoeff struct -> Token index should be the same as this index
                        string[] splittedToken = itemTokenParent.sToken.Split(new string[] { "_" }, StringSplitOptions.None);
                        // Splitting "$REP3LACED_<suffix>$" on "_" gives the first two parts, so
                        // the array token looks like "$$REP3LACED_A_<suffix>$$". Array tokens are
                        // therefore never substrings of their parent token.
                        tokenedArray.token = "$" + splittedToken[0] + "_" + typeAB + "_" + splittedToken[1] + "$";
                        listPlusContent[1] = tokenedArray.token;//replace the arrayContent with the token
                        string newLine = string.Join(ArrayName, listPlusContent);//recreate the line with the token
                        tokenedArray.affectedSnippet = newLine;
                        txtLines[iL] = newLine;//replace the line in the arrayList
                        numFound++;
                        itemTokenParent.tokenArrayList.Add(tokenedArray);
                        tokenArrayList.Add(tokenedArray);
                        break;
                    }
                }
                //if "new" tokens are found which are not in the tokenArray add them to the parentToken
                if (numFound == 0)
                {
                    bool foundTokenInArray = false;
                    for (int iL = 0; iL < (txtLines.Length); iL++)//iterate over all lines
                    {
                        if (txtLines[iL].Contains(ArrayName))
                        {
                            foreach (StTokenInfoArray TokenInfoArray in tokenArrayList)
                            {
                                if (txtLines[iL].Contains(TokenInfoArray.token))
                                {
                                    itemTokenParent.tokenArrayList.Add(TokenInfoArray);
                                    foundTokenInArray = true;
                                    break;
                                }
                            }
                        }
                        if (foundTokenInArray)
                            break;
                    }
                }
            }
            modText = string.Join(";", txtLines);
            return modText;
        }

        //adds the new values to the checked Tokens
        public static int ReplaceSelectedFilter(List<STFilterPlc> file, string newFilterSpecs, String newFilterCoeff,
                                                string strArrayA, string strArrayB, String newFilterCoeffSos,
                                                string strArraySos)
        {

            int numbFilesModified = 0;
            XmlDocument doc = null;
            XmlNode myNode = null;
            foreach (STFilterPlc fileinfo in file)
            {
                int nmbChecked = 0;
                // Only the first checked item is counted. The count just decides whether the file
                // is opened at all.
                foreach (STFilterTokens item in fileinfo.ListSTFilterTokens)
                {
                    if (item.bChecked)
                    {
                        nmbChecked++;
                        break;
                    }
                }
                if (nmbChecked > 0)
                {
                    string node = fileinfo.sNodeName;
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fileinfo.sFilename);
                    myNode = doc.SelectSingleNode(node);

                    if (myNode != null)
                    {
                        // Restoring comments must come after token replacement, because stored
                        // comment text may itself contain "$" placeholders.
                        string modifedTxt = RecoverAllComments(
                                                ReplaceCheckedFilter(fileinfo, newFilterSpecs, newFilterCoeff, strArrayA,
                                                                     strArrayB, newFilterCoeffSos, strArraySos),
                                                fileinfo.dictComment);
                        // The file is written only when the rebuilt text differs from what was
                        // read. The return value counts written files, not changed filters.
                        if (!string.Equals(modifedTxt, fileinfo.originalText))
                        {
                            // Setting InnerXml parses the text as markup, so the restored
                            // declaration must still be well formed.
                            myNode.InnerXml = modifedTxt;
                            doc.Save(fileinfo.sFilename);
                            numbFilesModified++;
                        }
                    }
                }
            }
            return numbFilesModified;
        }

        //tries to replace the old text with the new text by using the tokens stored in the STFilterTokens struct
        private static string ReplaceCheckedFilter(STFilterPlc fileInfo, string replacedSpecs, string replacedCoeff,
            string strArrayA, string strArrayB, string replacedCoeffSos, string strArraySos)
        {
            //SplitArray like above and then iterate over them to check every line with ReplacedTokens otherwise it would be to expensive
            //first take the modfiedText of the fileInfo variable and if there are ST_FTR_IIRSpec and ST_FTR_IIRCoeff tokens in the file then replace them with the replacedText variable. The Tokens are also stored in IIRFilter Comment List1 & 2
            string modText = fileInfo.tokenizedText;
            foreach (STFilterTokens item in fileInfo.ListSTFilterTokens)
            {
                // Checked items go first. Their replacement text ends up next to any array tokens
                // that stay, and those tokens are then cleared for unchecked items in the second
                // pass.
                if (item.bChecked && modText.Contains(item.sToken))
                {
                    if (item.stIIRType == EStructType.ST_FTR_IIRSpec)
                        modText = modText.Replace(item.sToken, replacedSpecs);
                    else if (item.stIIRType == EStructType.ST_FTR_IIRSos)
                        modText = ReplaceFilterTokenSos(item, modText, replacedCoeffSos, strArraySos);
                    else
                        modText = ReplaceFilterToken(item, modText, replacedCoeff, strArrayA, strArrayB);
                }
            }
            //remove the highlighted tokens and replace them with the old texts
            foreach (STFilterTokens item in fileInfo.ListSTFilterTokens)
            {
                if (!item.bChecked && modText.Contains(item.sToken))
                {
                    // An unchecked item gets back its own statement tail and its array contents. A
                    // shared array entry added through the fallback path is reverted by whichever
                    // unchecked owner reaches it.
                    modText = modText.Replace(item.sToken, item.sOldText);
                    foreach (StTokenInfoArray tokenArray in item.tokenArrayList)
                    {
                        modText = modText.Replace(tokenArray.token, tokenArray.oldText);
                    }
                }
            }
            return modText;
        }

        //tries to replace the old text with the new text by using the tokens stored in the STFilterTokens struct
        private static string ReplaceFilterTokenSos(STFilterTokens item, string modText, string replacedCoeffSos,
            string strArraySos)
        {
            //first look if there are arrayTokens to replace under the current token
            string tmpModText = modText;
            string replaceCoeffSos = replacedCoeffSos;
            if (!string.IsNullOrEmpty(item.arrayNameSos))
            {
                // The designer's default name aCoeffsSos_FTRDSGNR is replaced by the name found in
                // the existing ADR(...), so the struct still points at the existing array.
                replaceCoeffSos = replaceCoeffSos.Replace("aCoeffsSos_FTRDSGNR", item.arrayNameSos);
            }

            if (item.tokenArrayList.Count == 1)
            {
                foreach (StTokenInfoArray token in item.tokenArrayList)
                {
                    if (token.arrayTypeAB == "Sos")
                    {
                        tmpModText = tmpModText.Replace(token.token, strArraySos);
                    }
                }
            }
            //then look if it needs new arrayTokens
            string replace = replaceCoeffSos;
            // No array declaration was found, so a new declaration is appended after the struct.
            // strArraySos is expected to start with the type or initializer that follows the name.
            if (item.tokenArrayList.Count == 0)
            {
                //if our array does not contain a token (Sos)
                if (!String.IsNullOrEmpty(item.arrayNameSos))
                {
                    //there is already a name we can use
                    string add2Text = ";" + Environment.NewLine + "\t" + item.arrayNameSos + strArraySos;
                    replace += add2Text;
                }
                else
                {
                    //it is empty Sos, search the name with the first free number
                    string freeSosName = "aCoeffsSos_FTRDSGNR";
                    // Free names are looked for in the text that still holds tokens. Comment text
                    // is hidden there, so a name used only inside a comment counts as free.
                    freeSosName = FindFreeArrayName(tmpModText.Split(new string[] { ";" }, StringSplitOptions.None), freeSosName);
                    replace = replace.Replace("aCoeffsSos_FTRDSGNR", freeSosName);
                    string add2Text = ";" + Environment.NewLine + "\t" + freeSosName + strArraySos;
                    replace += add2Text;
                }

            }
            tmpModText = tmpModText.Replace(item.sToken, replace);
            return tmpModText;
        }

        //tries to replace the old text with the new text by using the tokens stored in the STFilterTokens struct
        private static string ReplaceFilterToken(STFilterTokens item, string modText, string replacedCoeff, string strArrayA, string strArrayB)
        {
            string tmpModText = modText;
            string replaceCoeff = replacedCoeff;
            if (!string.IsNullOrEmpty(item.arrayNameA))
            {
                replaceCoeff = replaceCoeff.Replace("aCoeffsA_FTRDSGNR", item.arrayNameA);
            }
            if (!string.IsNullOrEmpty(item.arrayNameB))
            {
                replaceCoeff = replaceCoeff.Replace("aCoeffsB_FTRDSGNR", item.arrayNameB);
            }
            // Both arrays were found, so only their contents are replaced and the struct keeps its
            // existing names.
            if (item.tokenArrayList.Count == 2)
            {
                foreach (StTokenInfoArray token in item.tokenArrayList)
                {
                    if (token.arrayTypeAB == "A")
                    {
                        tmpModText = tmpModText.Replace(token.token, strArrayA);
                    }
                    if (token.arrayTypeAB == "B")
                    {
                        tmpModText = tmpModText.Replace(token.token, strArrayB);
                    }
                }
            }
            string replace = replaceCoeff;
            // One of the two arrays was found. Its contents are replaced, and the missing one is
            // declared after the struct under the existing name or under a free numbered name.
            if (item.tokenArrayList.Count == 1)
            {
                if (item.tokenArrayList[0].arrayTypeAB == "A")
                {
                    tmpModText = tmpModText.Replace(item.tokenArrayList[0].token, strArrayA);
                    //search for the B
                    if (!string.IsNullOrEmpty(item.arrayNameB))
                    {
                        string add2Text = ";" + Environment.NewLine + "\t" + item.arrayNameB + strArrayB;
                        replace += add2Text;
                    }
                    else
                    {
                        string freeBName = "aCoeffsB_FTRDSGNR";
                        freeBName = FindFreeArrayName(tmpModText.Split(new string[] { ";" }, StringSplitOptions.None), freeBName);
                        replace = replace.Replace("aCoeffsB_FTRDSGNR", freeBName);
                        string add2Text = ";" + Environment.NewLine + "\t" + freeBName + strArrayB;
                        replace += add2Text;
                    }
                }
                if (item.tokenArrayList[0].arrayTypeAB == "B")
                {
                    tmpModText = tmpModText.Replace(item.tokenArrayList[0].token, strArrayB);
                    //search for the A
                    if (!string.IsNullOrEmpty(item.arrayNameA))
                    {
                        string add2Text = ";" + Environment.NewLine + "\t" + item.arrayNameA + strArrayA;
                        replace += add2Text;
                    }
                    else
                    {
                        string freeAName = "aCoeffsA_FTRDSGNR";
                        freeAName = FindFreeArrayName(tmpModText.Split(new string[] { ";" }, StringSplitOptions.None), freeAName);
                        replace = replace.Replace("aCoeffsA_FTRDSGNR", freeAName);
                        string add2Text = ";" + Environment.NewLine + "\t" + freeAName + strArrayA;
                        replace += add2Text;
                    }
                }
            }
            if (item.tokenArrayList.Count == 0)
            {
                //if our array does not contain a token (A or B, but there is no A or B in it)
                if (!string.IsNullOrEmpty(item.arrayNameA))
                {
                    //there is already a name we can use
                    string add2Text = ";" + Environment.NewLine + "\t" + item.arrayNameA + strArrayA;
                    replace += add2Text;
                }
                else
                {
                    //it is empty A, search the name with the first free number
                    string freeAName = "aCoeffsA_FTRDSGNR";
                    freeAName = FindFreeArrayName(tmpModText.Split(new string[] { ";" }, StringSplitOptions.None), freeAName);
                    replace = replace.Replace("aCoeffsA_FTRDSGNR", freeAName);
                    string add2Text = ";" + Environment.NewLine + "\t" + freeAName + strArrayA;
                    replace += add2Text;
                }
                //if our array does not contain a token (A or B, but there is no A or B in it)
                if (!string.IsNullOrEmpty(item.arrayNameB))
                {
                    //there is already a name we can use
                    string add2Text = ";" + Environment.NewLine + "\t" + item.arrayNameB + strArrayB;
                    replace += add2Text;
                }
                else
                {
                    //it is empty B, search the name with the first free number
                    string freeBName = "aCoeffsB_FTRDSGNR";
                    freeBName = FindFreeArrayName(tmpModText.Split(new string[] { ";" }, StringSplitOptions.None), freeBName);
                    replace = replace.Replace("aCoeffsB_FTRDSGNR", freeBName);
                    string add2Text = ";" + Environment.NewLine + "\t" + freeBName + strArrayB;
                    replace += add2Text;
                }
            }
            tmpModText = tmpModText.Replace(item.sToken, replace);
            return tmpModText;
        }

        private static string FindFreeArrayName(string[] txtLines, string arrayName)
        {
            int numb = 0;
            string reVal = "";
            while (true)
            {
                // Numbers start at 0, for example aCoeffsA_FTRDSGNR_0, and the first suffix that
                // no statement contains is taken. The test is a substring test, so "_1" is also
                // taken as used when only "_10" exists.
                string tmpArrayName = arrayName + "_" + numb.ToString();
                int numFound = 0;
                for (int iL = 0; iL < (txtLines.Length); iL++)//iterate over all lines
                {
                    string line = txtLines[iL];
                    if (line.Contains(tmpArrayName))
                    {
                        numFound++;
                        break;
                    }
                }
                if (numFound == 0)
                {
                    reVal = arrayName + "_" + numb.ToString();
                    break;
                }
                numb++;
            }
            return reVal;
        }

        //this tries to remove the comments and tries to add the coefficients A and B arrays to the token
        public static string GetBevorAfterTooltipChanges(string basicStFtrCoeff, ref string bfrChanged, string aftChanged,
                                                         STFilterTokens coeffToken,
                                                         Dictionary<string, string> dictComment, string strArrayA,
                                                         string strArrayB)
        {
            // sAffectedSnippet lost its ";" when the text was split, so it is added back for the
            // preview.
            string bevor = coeffToken.sAffectedSnippet + ";";
            bevor = RecoverAllComments(bevor, dictComment);
            string after = aftChanged;
            string intStFilterCoeff = basicStFtrCoeff;
            string boforeOne = "";
            string boforeTwo = "";
            string afterOne = "";
            string afterTwo = "";
            string modspecsA = "";
            string modspecsB = "";

            boforeOne = bevor;
            afterOne = boforeOne.Replace(coeffToken.sToken, intStFilterCoeff);
            if (!string.IsNullOrEmpty(coeffToken.arrayNameA))
            {
                afterOne = afterOne.Replace("aCoeffsA_FTRDSGNR", coeffToken.arrayNameA);
            }
            if (!string.IsNullOrEmpty(coeffToken.arrayNameB))
            {
                afterOne = afterOne.Replace("aCoeffsB_FTRDSGNR", coeffToken.arrayNameB);
            }
            if (coeffToken.tokenArrayList.Count == 2)
            {
                foreach (StTokenInfoArray token in coeffToken.tokenArrayList)
                {
                    if (token.arrayTypeAB == "A")
                    {
                        boforeTwo = token.affectedSnippet.Replace(token.token, token.oldText) + ";";
                        modspecsA = token.affectedSnippet.Replace(token.token, strArrayA);
                        modspecsA = modspecsA + ";";
                        boforeTwo = RecoverAllComments(boforeTwo, dictComment);
                        modspecsA = RecoverAllComments(modspecsA, dictComment);
                    }
                    if (token.arrayTypeAB == "B")
                    {
                        // The B preview still goes through variables named after the "before" and
                        // "after" parts. The order of the concatenation below decides where each
                        // part is shown.
                        afterTwo = token.affectedSnippet.Replace(token.token, token.oldText) + ";";
                        modspecsB = token.affectedSnippet.Replace(token.token, strArrayB);
                        modspecsB = modspecsB + ";";
                        afterTwo = RecoverAllComments(afterTwo, dictComment);
                        modspecsB = RecoverAllComments(modspecsB, dictComment);
                    }
                }
                bevor = (boforeOne + Environment.NewLine + "\t..." + boforeTwo + Environment.NewLine + "\t..." + afterTwo);
                after = (afterOne + Environment.NewLine + "\t..." + modspecsA + Environment.NewLine + "\t..." + modspecsB);
            }
            if (coeffToken.tokenArrayList.Count == 1)
            {
                if (coeffToken.tokenArrayList[0].arrayTypeAB == "A")
                {
                    boforeTwo = coeffToken.tokenArrayList[0].affectedSnippet.Replace(coeffToken.tokenArrayList[0].token,
                                coeffToken.tokenArrayList[0].oldText) + ";";
                    modspecsA = coeffToken.tokenArrayList[0].affectedSnippet.Replace(coeffToken.tokenArrayList[0].token,
                                strArrayA) + ";";
                    boforeTwo = RecoverAllComments(boforeTwo, dictComment);
                    modspecsA = RecoverAllComments(modspecsA, dictComment);
                    if (!String.IsNullOrEmpty(coeffToken.arrayNameB))
                    {
                        string add2Text = Environment.NewLine + "\t" + coeffToken.arrayNameB + "\t" + strArrayB + ";";
                        afterOne += add2Text;
                    }
                    else
                    {
                        // The preview uses a fixed "_X" name and does not look for a free number,
                        // so the name shown can differ from the one the save step writes.
                        string testTextA = "aCoeffsB_FTRDSGNR_X";
                        afterOne = afterOne.Replace("aCoeffsB_FTRDSGNR", testTextA);
                        string add2Text = Environment.NewLine + "\t" + testTextA + "\t" + strArrayB + ";";
                        afterOne += add2Text;
                    }
                    bevor = (boforeOne + Environment.NewLine + "\t..." + boforeTwo);
                    after = (afterOne + Environment.NewLine + "\t..." + modspecsA);
                }
                if (coeffToken.tokenArrayList[0].arrayTypeAB == "B")
                {
                    afterTwo = coeffToken.tokenArrayList[0].affectedSnippet.Replace(coeffToken.tokenArrayList[0].token,
                               coeffToken.tokenArrayList[0].oldText) + ";";
                    modspecsB = coeffToken.tokenArrayList[0].affectedSnippet.Replace(coeffToken.tokenArrayList[0].token,
                                strArrayB) + ";";
                    afterTwo = RecoverAllComments(afterTwo, dictComment);
                    modspecsB = RecoverAllComments(modspecsB, dictComment);
                    if (!string.IsNullOrEmpty(coeffToken.arrayNameA))
                    {
                        string add2Text = Environment.NewLine + "\t" + coeffToken.arrayNameA + "\t" + strArrayA + ";";
                        afterOne += add2Text;
                    }
                    else
                    {
                        string testTextA = "aCoeffsA_FTRDSGNR_X";
                        afterOne = afterOne.Replace("aCoeffsA_FTRDSGNR", testTextA);
                        string add2Text = Environment.NewLine + "\t" + testTextA + "\t" + strArrayA + ";";
                        afterOne += add2Text;
                    }
                    bevor = (boforeOne + Environment.NewLine + "\t..." + afterTwo);
                    after = (afterOne + Environment.NewLine + "\t..." + modspecsB);
                }
            }
            if (coeffToken.tokenArrayList.Count == 0)
            {
                //if our array does not contain a token (A or B, but there is no A or B in it)
                if (!string.IsNullOrEmpty(coeffToken.arrayNameA))
                {
                    //there is already a name we can use
                    string add2Text = Environment.NewLine + "\t" + coeffToken.arrayNameA + "\t" + strArrayA + ";";
                    afterOne += add2Text;
                }
                else
                {
                    //it is empty A, use a placeholder name
                    string testTextA = "aCoeffsA_FTRDSGNR_X";
                    afterOne = afterOne.Replace("aCoeffsA_FTRDSGNR", testTextA);
                    string add2Text = Environment.NewLine + "\t" + testTextA + "\t" + strArrayA + ";";
                    afterOne += add2Text;
                }
                //if our array does not contain a token (A or B, but there is no A or B in it)
                if (!string.IsNullOrEmpty(coeffToken.arrayNameB))
                {
                    //there is already a name we can use
                    string add2Text = Environment.NewLine + "\t" + coeffToken.arrayNameB + "\t" + strArrayB + ";";
                    afterOne += add2Text;
                }
                else
                {
                    //it is empty B, use a placeholder name
                    string testTextA = "aCoeffsB_FTRDSGNR_X";
                    afterOne = afterOne.Replace("aCoeffsB_FTRDSGNR", testTextA);
                    string add2Text = Environment.NewLine + "\t" + testTextA + "\t" + strArrayB + ";";
                    afterOne += add2Text;
                }
                bevor = boforeOne;
                after = afterOne;
            }

            bfrChanged = bevor;
            return after;
        }
        //this tries to remove the comments and tries to add the coefficients Sos array to the token
        public static string GetBevorAfterTooltipChangesSos(string basicStFtrCoeffSos, ref string bfrChanged, string aftChanged,
                                                         STFilterTokens coeffToken,
                                                         Dictionary<string, string> dictComment,
                                                         string strArraySos)
        {
            string bevor = coeffToken.sAffectedSnippet + ";";
            bevor = RecoverAllComments(bevor, dictComment);
            string after = aftChanged;
            string intStFilterCoeff = basicStFtrCoeffSos;
            string boforeOne = "";
            string boforeTwo = "";
            string afterOne = "";
            string modspecsA = "";

            boforeOne = bevor;
            afterOne = boforeOne.Replace(coeffToken.sToken, intStFilterCoeff);
            if (!string.IsNullOrEmpty(coeffToken.arrayNameSos))
            {
                afterOne = afterOne.Replace("aCoeffsSos_FTRDSGNR", coeffToken.arrayNameSos);
            }

            if (coeffToken.tokenArrayList.Count == 1)
            {
                foreach (StTokenInfoArray token in coeffToken.tokenArrayList)
                {
                    if (token.arrayTypeAB == "Sos")
                    {
                        boforeTwo = token.affectedSnippet.Replace(token.token, token.oldText) + ";";
                        modspecsA = token.affectedSnippet.Replace(token.token, strArraySos);
                        modspecsA = modspecsA + ";";
                        boforeTwo = RecoverAllComments(boforeTwo, dictComment);
                        modspecsA = RecoverAllComments(modspecsA, dictComment);
                    }
                }
                bevor = (boforeOne + Environment.NewLine + "\t..." + boforeTwo);
                after = (afterOne + Environment.NewLine + "\t..." + modspecsA);
            }
            if (coeffToken.tokenArrayList.Count == 0)
            {
                //if our array does not contain a token (Sos, but there is no Sos in it)
                if (!string.IsNullOrEmpty(coeffToken.arrayNameSos))
                {
                    //there is already a name we can use
                    string add2Text = Environment.NewLine + "\t" + coeffToken.arrayNameSos + "\t" + strArraySos + ";";
                    afterOne += add2Text;
                }
                else
                {
                    //it is empty Sos, use a placeholder name
                    string testTextA = "aCoeffsSos_FTRDSGNR_X";
                    afterOne = afterOne.Replace("aCoeffsSos_FTRDSGNR", testTextA);
                    string add2Text = Environment.NewLine + "\t" + testTextA + "\t" + strArraySos + ";";
                    afterOne += add2Text;
                }
                bevor = boforeOne;
                after = afterOne;
            }

            bfrChanged = bevor;
            return after;
        }


        //if you don't' remove all Comments it could be, that remaining comment symbols might not find their "secound half"
        //and would then destroy future comments 
        private static string RemoveInlineComment(string text, Dictionary<string, string> dict)
        {
            //starts a inline comment
            string strStartInlineCmt = @"\/\/.*";
            string strOutput = text;
            Match mtchInline_start = Regex.Match(strOutput, strStartInlineCmt);
            // The placeholder index is the dictionary count, so indices rise from 0 in removal
            // order and keys never repeat within one file. The match runs to the end of the line
            // because "." does not match a newline.
            string token = "$COM" + dict.Count.ToString() + "MENT_" + TokenNumber + "$";
            dict.Add(token, mtchInline_start.Value);//adds the deleted comment to a dictionary which contains the comment and comment token
            strOutput = strOutput.Replace(mtchInline_start.Value, token);
            return strOutput;
        }

        //returns the string without any comments
        private static string RemoveAllComments(string text, Dictionary<string, string> dictComment)
        {
            // Repeats until a pass leaves the text unchanged, so each pass takes out only the
            // earliest comment. An inline marker inside a block comment is therefore swallowed
            // with the block and not treated as a separate comment.
            for (string oldText = ""; !text.Equals(oldText); oldText = text, text = RemoveOneComment(text, dictComment))
            {
            }
            return text;
        }

        //function to remove the comments
        private static string RemoveOneComment(string text, Dictionary<string, string> dictComment)
        {
            string strOutput = text;
            //starts a block comment
            string strStartBlockCmt = @"\(\*";
            //starts a inline comment
            string strStartInlineCmt = @"\/\/";

            MatchCollection mtchBlock_start = Regex.Matches(strOutput, strStartBlockCmt);
            MatchCollection mtchInline_start = Regex.Matches(strOutput, strStartInlineCmt);
            int index = 0;
            if (mtchBlock_start.Count > 0 && mtchInline_start.Count > 0)
            {
                int idxInlineStart = mtchInline_start[0].Index;
                index = mtchBlock_start[0].Index;
                if (idxInlineStart < index)//find out if inline or block comment begins first
                {
                    //remove InlineComment
                    strOutput = RemoveInlineComment(strOutput, dictComment);
                }
                else
                {
                    //remove Block comment
                    strOutput = RemoveMulitlineComments(strOutput, dictComment);
                }
            }
            else if (mtchBlock_start.Count == 0 && mtchInline_start.Count > 0)
            {
                strOutput = RemoveInlineComment(strOutput, dictComment);
            }
            else if (mtchBlock_start.Count > 0 && mtchInline_start.Count == 0)
            {
                strOutput = RemoveMulitlineComments(strOutput, dictComment);
            }
            return strOutput;
        }

        //most difficult part of the code, remove special multicomments with nested comments
        private static string RemoveMulitlineComments(string text, Dictionary<string, string> dictComment)
        {
            // Nesting is counted, so "(* a (* b *) c *)" becomes one placeholder and not two. The
            // replacement uses String.Replace, so every identical copy of the comment text gets
            // the same placeholder.
            string strOutput = text;
            int numIdx = 0;
            int comIdxP = 0;
            int comIdxM = 0;
            for (int i = 0; i < text.Length - 1; i++)
            {
                //what happens if a block comment is are ever left, they would stay forever -> causing trouble with following nested comments
                if (text.Substring(i, 2).Contains("(*"))
                {
                    numIdx++;
                    if (numIdx == 1)//only get the start Index with 1 opening bracket
                        comIdxP = i;
                }
                if (numIdx > 0 && text.Substring(i, 2).Contains("*)"))
                {
                    numIdx--;
                    if (numIdx == 0)//only get the end index with 0 opening brackets
                    {
                        comIdxM = i + 2;
                        //ready to get the commenttext out
                        string token = "$COM" + dictComment.Count.ToString() + "MENT_" + TokenNumber + "$";
                        string comTxt = text.Substring(comIdxP, comIdxM - comIdxP);
                        dictComment.Add(token, comTxt);
                        strOutput = strOutput.Replace(comTxt, token);
                        return strOutput;
                    }
                }
            }
            // A block that is opened and never closed is treated as running to the end of the
            // text. Without this, the marker would stay and the outer loop would keep finding it.
            if (numIdx > 0)//if there are left block comments
            {
                string token = "$COM" + dictComment.Count.ToString() + "MENT_" + TokenNumber + "$";
                string comTxt = text.Substring(comIdxP, text.Length - comIdxP);
                dictComment.Add(token, comTxt);
                strOutput = strOutput.Replace(comTxt, token);
                return strOutput;
            }
            return strOutput;
        }
        //recovers every comment, doesn't matter if it is inline or not
        public static string RecoverAllComments(string text, Dictionary<string, string> dictComment)
        {
            // The check runs against the original text, so a comment that was removed while inside
            // another comment's text is only restored if its key was already visible. Entries are
            // applied in insertion order.
            string strOutput = text;
            foreach (KeyValuePair<string, string> entry in dictComment)
            {
                if (text.Contains(entry.Key))
                {
                    strOutput = strOutput.Replace(entry.Key, entry.Value);
                }
            }
            return strOutput;
        }
    }
}
