/*
 * Builds the regular-expression query that the Visual Studio Find object runs over the active
 * document, and maps each matched word back to the text that should replace it.
 * SetSearchParameters joins with '|' up to three parts chosen by SearchScope flags: variable type
 * names from one of four two-column tables, function names from the three-column mFunctions table,
 * and a fixed literal pattern. The variable table depends on the active document's path, checked
 * first with IsHeidiFile and then with IsPublicHeader, and otherwise on CharReplaceWith.
 * GetTextToReplace repeats that same choice, so a match is looked up in the table that produced
 * it; replacements prefixed with the [Manual] marker come back as help text instead of replacement
 * text. Built patterns are cached in fields, and assigning a new ExcludeKeywords value clears them
 * so the next SetSearchParameters call rebuilds them without the excluded words.
 */
using System;
using EnvDTE;

namespace VisualTeefy
{
    /// <summary>
    /// Each instance keeps its own pattern caches and exclusion list; the lookup tables are
    /// instance fields that the code here only reads, never writes.
    /// </summary>
    public class SearchData
    {
        /// <summary>
        /// Bit flags: each value is a distinct power of two, so they can be combined with '|' and
        /// are tested one bit at a time with '&amp;' in SetSearchParameters and GetTextToReplace.
        /// </summary>
        public enum SearchScope
        {
            Variables = 1,
            Functions = 2,
            Literals = 4,
            /// <summary>
            /// The sum of the three distinct bits, 1 + 2 + 4 = 7, equals combining all three with
            /// '|', so every bit test passes for All.
            /// </summary>
            All = Variables + Functions + Literals
        }

        /// <summary>
        /// Chooses the variable replacement table only when IsHeidiFile and IsPublicHeader both
        /// return false; any value other than 1 or 2 reaches the default label and uses the TCHAR
        /// table, exactly like 0.
        /// </summary>
        public int CharReplaceWith = 0; // 0 = TCHAR, 1 = ACHAR, 2 = CHANGE_ME
        
        /// <summary>
        /// Cached '|'-joined function pattern; null means not built yet, and
        /// RebuildSearchExpression sets it back to null.
        /// </summary>
        private string msFunctionsToSearch = null;
        /// <summary>
        /// Cached variable patterns, one per document category: public headers, IsHeidiFile
        /// documents, and one shared by all three CharReplaceWith tables. Sharing is enough because
        /// every variable table has the same names in its searched column 1.
        /// </summary>
        private string msVariablesToSearchAchar = null;
        private string msVariablesToSearchHchar = null;
        private string msVariablesToSearchTchar = null;
        /// <summary>
        /// The raw comma-separated exclusion text as last assigned; kept so the setter can skip
        /// work when it is given the same string again.
        /// </summary>
        private string msExcludeKeywords = null;
        private string msFilesOfType = null;
        /// <summary>
        /// Trimmed pieces of msExcludeKeywords; null until ExcludeKeywords is first set, and the
        /// pattern builders treat null as meaning nothing is excluded.
        /// </summary>
        private string[] mExcludeKeywords = null;

        /// <summary>
        /// Configures the environment's Find object so that FindWhat and the option flags match the
        /// requested scope; call it before running a find. For example, scope = Variables |
        /// Literals gives the variable pattern, a '|', then the literal pattern, with no function
        /// names between them.
        /// </summary>
        public void SetSearchParameters( SearchScope scope )
        {
            // Options assigned to this object stay set on it and apply to the next find that uses
            // it.
            EnvDTE.Find find = VisualTeefyApp.DTEApplication.Find;

            // Case-sensitive whole-word matching keeps 'char' from matching 'CHAR' or the start of
            // 'charge'; text in hidden regions is searched as well.
            find.MatchCase = true;
            find.MatchWholeWord = true;
            find.MatchInHiddenText = true;
            // The parts are regular expressions joined by alternation, so regular-expression
            // syntax is needed for the '|' separators and the backslash-escaped colons to be read
            // as pattern syntax rather than as literal text.
            find.PatternSyntax = vsFindPatternSyntax.vsFindPatternSyntaxRegExpr;

            // Starts empty so the first part added gets no leading '|'; when scope has none of the
            // three bits set, FindWhat is set to an empty string.
            string searchPattern = "";

            // Each flag is tested on its own, so any combination adds its parts in the fixed order
            // variables, functions, literals.
            if( ( scope & SearchScope.Variables ) == SearchScope.Variables )
            {
                if( searchPattern.Length > 0 )
                {
                    searchPattern += "|";
                }
                // Reading this property also refreshes the variable cache for the active
                // document's category.
                searchPattern += VariablesToSearch;
            }

            if( ( scope & SearchScope.Functions ) == SearchScope.Functions )
            {
                if( searchPattern.Length > 0 )
                {
                    searchPattern += "|";
                }
                // Builds and caches the function pattern the first time it is read after a reset.
                searchPattern += FunctionsToSearch;
            }
            if( ( scope & SearchScope.Literals ) == SearchScope.Literals )
            {
                if( searchPattern.Length > 0 )
                {
                    searchPattern += "|";
                }
                // The literal pattern is appended exactly as stored; ExcludeKeywords has no effect
                // on it.
                searchPattern += LiteralsToSearch;
            }

            find.FindWhat = searchPattern;
        }

        /// <summary>
        /// Comma-separated words to leave out of the variable and function patterns. Each piece is
        /// trimmed, so 'malloc, sizeof' excludes 'malloc' and 'sizeof'; matching is exact and
        /// case-sensitive.
        /// </summary>
        public string ExcludeKeywords
        {
            set
            {
                // Assigning the same string again keeps the existing caches instead of discarding
                // them.
                if( msExcludeKeywords == value )
                {
                    return;
                }
                msExcludeKeywords = value;
                // Split keeps empty pieces, so 'a,,b' gives three entries, one of them empty,
                // which Exists ignores.
                mExcludeKeywords = msExcludeKeywords.Split( ',' );
                for( int i = 0; i < mExcludeKeywords.Length; i++ )
                {
                    // Trimmed so a space after a comma does not stop an exact match against the
                    // table names.
                    mExcludeKeywords[i] = mExcludeKeywords[i].Trim(  );
                }
                // Clears the cached patterns so the next read rebuilds them with the new
                // exclusions.
                RebuildSearchExpression(  );
            }
            get
            {
                return msExcludeKeywords;
            }
        }
        
        public string FilesOfType
        {
            set
            {
                msFilesOfType = value;
            }
            get
            {
                return msFilesOfType;
            }
        }

        /// <summary>
        /// Sets every cached variable and function pattern back to null so the next property read
        /// rebuilds it; the literal pattern has no cache and is left as it is.
        /// </summary>
        private void RebuildSearchExpression(  )
        {
            msVariablesToSearchAchar = null;
            msVariablesToSearchHchar = null;
            msVariablesToSearchTchar = null;
            msFunctionsToSearch = null;
        }

        /// <summary>
        /// Returns the '|'-joined column 1 names of the variable table for the active document, and
        /// builds that list only when the matching cache is null. With no exclusions the result is
        /// 'char|CHAR|LPSTR|LPCSTR|PSTR|PCSTR|PCHAR'; excluding 'CHAR' gives the same list without
        /// 'CHAR' and its separator.
        /// </summary>
        private string VariablesToSearch
        {
            get
            {
                // Both checks read the active document on every call, so switching documents can
                // switch both the table and the cache used.
                bool bIsHeidiFile = IsHeidiFile();
                bool bIsPublicHeader = IsPublicHeader();
                string[][] variables;
                string variablesTosearch;
                // IsHeidiFile is checked first, so a path that satisfies both checks uses the
                // HT_TCHAR table.
                if( bIsHeidiFile )
                {
                    variables = mVariablesHchar;
                    variablesTosearch = msVariablesToSearchHchar;
                }
                else if( bIsPublicHeader )
                {
                    variables = mVariablesAchar;
                    variablesTosearch = msVariablesToSearchAchar;
                }
                else
                {
                    // CharReplaceWith affects only documents that are in neither special category.
                    switch( CharReplaceWith )
                    {
                        // The default label shares case 0's body, so out-of-range values behave
                        // like 0.
                        default:
                        case 0:
                        {
                            variables = mVariablesTchar;
                            break;
                        }
                        case 1:
                        {
                            variables = mVariablesAchar;
                            break;
                        }
                        case 2:
                        {
                            variables = mVariables_CHANGE_ME;
                            break;
                        }
                    }
                    // One cache serves all three CharReplaceWith tables, so changing
                    // CharReplaceWith never forces a rebuild here.
                    variablesTosearch = msVariablesToSearchTchar;
                }
                // On a cache miss the pattern is built from the table, skipping empty names and
                // excluded words.
                if( variablesTosearch == null )
                {
                    variablesTosearch = "";
                    for( int row = 0; row < variables.Length; row++ )
                    {
                        // Skipping empty names keeps empty alternatives out of the pattern.
                        if( variables[row][1].Length == 0 )
                        {
                            continue;
                        }

                        // Excluded words are dropped by exact, case-sensitive comparison with each
                        // trimmed exclusion piece.
                        if( mExcludeKeywords != null && 
                            Exists( mExcludeKeywords, variables[row][1] ) )
                        {
                            continue;
                        }
                        // The '|' goes only between entries, so the result has no leading or
                        // trailing separator.
                        if( variablesTosearch.Length > 0 )
                        {
                            variablesTosearch += "|";
                        }
                        variablesTosearch += variables[row][1];
                    }
                }

                // Writes the result back to the cache of the same category that was read; when the
                // value came from the cache this stores the same string again.
                if( bIsHeidiFile )
                {
                    msVariablesToSearchHchar = variablesTosearch;
                }
                else if( bIsPublicHeader )
                {
                    msVariablesToSearchAchar = variablesTosearch;
                }
                else
                {
                    msVariablesToSearchTchar = variablesTosearch;
                }

                return variablesTosearch;
            }
        }

        // Check if a sub-string is part of multiple functions
        private string FunctionsToSearch
        {
            // On first use after a reset, it first compares every pair of rows and writes a debug
            // line whenever a name in one column contains another row's name from the same column,
            // then builds the pattern. For example, the earlier row with 'fgetc' and the later row
            // with 'getc' in column 1 produce 'fgetc matches getc'.
            get
            {
                if( msFunctionsToSearch == null )
                {
                    // Each pair is visited once because row2 starts after row. Outside debug
                    // builds only the Debug.WriteLine calls are removed; the nested loops still
                    // run.
                    for( int row = 0; row < mFunctions.Length; row++ )
                    {
                        string tcharToSearch = mFunctions[row][1];
                        string achToSearch = mFunctions[row][2];
                        for( int row2 = row + 1; row2 < mFunctions.Length; row2++ )
                        {
                            string tcharToSearch2 = mFunctions[row2][1];
                            string achToSearch2 = mFunctions[row2][2];
                            
                            // Containment is checked in both directions, but at most one direction
                            // is reported per column. The Length guard matters because IndexOf
                            // finds an empty string at position 0 in every string, so an empty
                            // name would otherwise report every row.
                            if( tcharToSearch.Length > 0 &&
                                tcharToSearch2.IndexOf( tcharToSearch ) >= 0  )
                            {
                                System.Diagnostics.Debug.WriteLine(
                                    tcharToSearch2 + " matches " + tcharToSearch + " (mFunctions[{0}][1] )",
                                    row2 );
                            }
                            else if( tcharToSearch2.Length > 0 &&
                                tcharToSearch.IndexOf( tcharToSearch2 ) >= 0  )
                            {
                                System.Diagnostics.Debug.WriteLine(
                                    tcharToSearch + " matches " + tcharToSearch2 + " (mFunctions[{0}][1] )",
                                    row2 );
                            }
                            
                            // Column 2 is checked the same way, independently of the column 1
                            // result.
                            if( achToSearch.Length > 0 &&
                                achToSearch2.IndexOf( achToSearch ) >= 0 )
                            {
                                System.Diagnostics.Debug.WriteLine(
                                    achToSearch2 + " matches " + achToSearch + " (mFunctions[{0}][2] )",
                                    row2 );
                            }
                            else if( achToSearch2.Length > 0 &&
                                achToSearch.IndexOf( achToSearch2 ) >= 0  )
                            {
                                System.Diagnostics.Debug.WriteLine(
                                    achToSearch + " matches " + achToSearch2 + " (mFunctions[{0}][1] )",
                                    row2 );
                            }
                        }
                    }

                    // Builds the pattern from column 1 and then column 2 of each row, in table
                    // order; both columns are filtered by the exclusions.
                    msFunctionsToSearch = "";
                    for( int row = 0; row < mFunctions.Length; row++ )
                    {
                        // Rows with an empty column 1 contribute only their column 2 name; the
                        // '_istlead' row, for instance, adds just '_ismbblead'.
                        if( mFunctions[row][1].Length > 0 )
                        {
                            string functionName = mFunctions[row][1];

                            if( mExcludeKeywords == null ||
                                !Exists( mExcludeKeywords, functionName ) )
                            {
                                if( msFunctionsToSearch.Length > 0 )
                                {
                                    msFunctionsToSearch += "|";
                                }
                                // Each colon gets a preceding backslash, so 'std::string' enters
                                // the pattern as 'std\:\:string'.
                                functionName = functionName.Replace( ":", "\\:" );
                                msFunctionsToSearch += functionName;
                            }
                        }

                        // Column 2 is skipped when it is empty or the same as column 1, so a row
                        // like 'fgetc', 'fgetc' adds its name only once.
                        if( mFunctions[row][2].Length > 0 &&
                            mFunctions[row][2] != mFunctions[row][1] )
                        {
                            string functionName = mFunctions[row][2];

                            if( mExcludeKeywords == null ||
                                !Exists( mExcludeKeywords, functionName ) )
                            {
                                if( msFunctionsToSearch.Length > 0 )
                                {
                                    msFunctionsToSearch += "|";
                                }
                                functionName = functionName.Replace( ":", "\\:" );
                                msFunctionsToSearch += functionName;
                            }
                        }
                    }
                }

                return msFunctionsToSearch;
            }
        }

        /// <summary>
        /// An exact, case-sensitive membership test. Empty entries in strings are skipped, so an
        /// empty exclusion never matches anything, not even an empty sTextIn.
        /// </summary>
        private bool Exists( string[] strings, string sTextIn )
        {
            foreach( string str in strings )
            {
                if( !str.Equals( "" ) &&
                    str.Equals( sTextIn ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns msLiteralsToSearch unchanged; it is not cached and no exclusions apply to it.
        /// </summary>
        private string LiteralsToSearch
        {
            get
            {
                return msLiteralsToSearch;
            }
        }
        
        /// <summary>
        /// Maps a matched word to its replacement using the same table choice as the search, and
        /// checks variables before functions when both bits are set. Returns column 0 of the first
        /// row whose searched name equals sText exactly. Returns null when nothing matches, when
        /// scope has neither bit (Literals alone always gives null), or when the row is a [Manual]
        /// entry; in that last case bManual is set and sHelpText holds the advice.
        /// </summary>
        public string GetTextToReplace( string sText, SearchScope scope,
                                        ref bool bManual, ref string sHelpText )
        {
            // Both outputs are reset first, so a caller that reuses its variables never sees
            // values left from a previous call.
            bManual = false;
            sHelpText = "";
            // Exclusions are not consulted here, so an excluded word passed in still gets its
            // replacement.
            if( ( scope & SearchScope.Variables ) == SearchScope.Variables )
            {
                // Repeats the table choice made in VariablesToSearch. For example, 'LPCSTR'
                // returns 'LPCTSTR' in TCHAR mode, and 'const HT_TCHAR*' in a document that
                // IsHeidiFile accepts.
                bool bIsHeidiFile = IsHeidiFile();
                bool bIsPublicHeader = IsPublicHeader();
                string[][] variables;
                if( bIsHeidiFile )
                {
                    variables = mVariablesHchar;
                }
                else if( bIsPublicHeader )
                {
                    variables = mVariablesAchar;
                }
                else
                {
                    switch( CharReplaceWith )
                    {
                        default:
                        case 0:
                        {
                            variables = mVariablesTchar;
                            break;
                        }
                        case 1:
                        {
                            variables = mVariablesAchar;
                            break;
                        }
                        case 2:
                        {
                            variables = mVariables_CHANGE_ME;
                            break;
                        }
                    }
                }
                int row;
                // The first matching row wins; column 1 names are unique within each variable
                // table.
                for( row = 0; row < variables.Length; row++ )
                {
                    if( sText == variables[row][1] )
                    {
                        string sReplaceText = variables[row][0];

                        // Same [Manual] handling as for functions below; none of the four variable
                        // tables has an entry that starts with the marker.
                        if( sReplaceText.TrimEnd().IndexOf( msManual ) == 0 )
                        {
                            bManual = true;
                            sHelpText = sReplaceText.Substring( msManual.Length );
                            sHelpText = sHelpText.Trim();
                            return null;
                        }
                        return sReplaceText;
                    }
                }
            }

            // Reached only when no variable matched or the Variables bit is clear.
            if( ( scope & SearchScope.Functions ) == SearchScope.Functions )
            {
                int row;
                for( row = 0; row < mFunctions.Length; row++ )
                {
                    // Either searched column may match; both '_mbsicmp' and '_stricmp' give
                    // '_tcsicmp'.
                    if( sText == mFunctions[row][1] ||
                        sText == mFunctions[row][2] )
                    {
                        // The replacement may contain a '{0}' placeholder, as in the '_T({0})'
                        // rows for '__FILE__' and similar names; it is returned without
                        // formatting.
                        string sReplaceText = mFunctions[row][0];

                        // For 'malloc', the replacement starts with '[Manual]', so IndexOf returns
                        // 0. Substring then drops the 8 marker characters, leaving 'Manual fix is
                        // required. Multiply by sizeof(TCHAR) if it is char buffer.' as sHelpText,
                        // and null is returned.
                        if( sReplaceText.TrimEnd().IndexOf( msManual ) == 0 )
                        {
                            bManual = true;
                            sHelpText = sReplaceText.Substring( msManual.Length );
                            sHelpText = sHelpText.Trim();
                            return null;
                        }
                        return sReplaceText;
                    }
                }
            }
            // No row matched in any of the scopes tested.
            return null;
        }

        /// <summary>
        /// True only when there is an active document whose extension is 'h' in any case and whose
        /// full path contains one of the listed folder fragments. The fragment test is
        /// case-sensitive and expects backslash separators, so '…\global\inc\arxsdk\a.H' qualifies,
        /// while the same path ending in '.hpp' or written with forward slashes does not.
        /// </summary>
        public bool IsPublicHeader()
        {
            EnvDTE.Document activeDoc = VisualTeefyApp.DTEApplication.ActiveDocument;
            if( activeDoc == null )
            {
                return false;
            }
            string path = activeDoc.FullName;
            // The extension is the text after the last dot anywhere in the full path; a path with
            // no dot gives false.
            int nDotPos = path.LastIndexOf( '.' );
            if( nDotPos >= 0 )
            {
                string ext = path.Substring( nDotPos + 1 );
                if( ext.ToLower() != "h" )
                {
                    return false;
                }
                // These are plain substring tests, so a fragment can match anywhere in the path,
                // including in deeper subfolders.
                if( path.IndexOf( "global\\inc\\arxsdk" ) >= 0 ||
                    path.IndexOf( "global\\inc\\dbxsdk" ) >= 0 ||
                    path.IndexOf( "global\\src\\coreapps\\brlib\\api\\inc" ) >= 0 ||
                    path.IndexOf( "components\\global\\src\\amodeler\\inc" ) >= 0 ||
                    path.IndexOf( "heidi\\source\\sdk\\iesdk\\inc" ) >= 0 ||
                    path.IndexOf( "heidi\\source\\toolkit\\plotcfg" ) >= 0
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the active document's full path contains 'develop\global\src\heidi\' with
        /// exactly this case and these backslashes. The file extension is not checked, and having
        /// no active document gives false.
        /// </summary>
        public bool IsHeidiFile()
        {
            EnvDTE.Document activeDoc = VisualTeefyApp.DTEApplication.ActiveDocument;
            if( activeDoc == null )
            {
                return false;
            }
            string path = activeDoc.FullName;
            if( path.IndexOf( "develop\\global\\src\\heidi\\" ) >= 0 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// In each variable table, column 0 is the replacement and column 1 is the name searched
        /// for. This table is used for public headers and for CharReplaceWith = 1.
        /// </summary>
        private string[][] mVariablesAchar =
        {
            new string[2] { "ACHAR", "char"},
            new string[2] { "ACHAR", "CHAR"},
            new string[2] { "ACHAR*", "LPSTR"},
            new string[2] { "const ACHAR*", "LPCSTR"},
            new string[2] { "ACHAR*", "PSTR"},
            new string[2] { "const ACHAR*", "PCSTR"},
            new string[2] { "ACHAR*", "PCHAR"}
        };

        /// <summary>
        /// Used whenever IsHeidiFile is true, regardless of CharReplaceWith.
        /// </summary>
        private string[][] mVariablesHchar =
        {
            new string[2] { "HT_TCHAR", "char"},
            new string[2] { "HT_TCHAR", "CHAR"},
            new string[2] { "HT_TCHAR*", "LPSTR"},
            new string[2] { "const HT_TCHAR*", "LPCSTR"},
            new string[2] { "HT_TCHAR*", "PSTR"},
            new string[2] { "const HT_TCHAR*", "PCSTR"},
            new string[2] { "HT_TCHAR*", "PCHAR"}
        };

        /// <summary>
        /// The default table, used for CharReplaceWith = 0 and for any value other than 1 and 2.
        /// </summary>
        private string[][] mVariablesTchar =
        {
            new string[2] { "TCHAR", "char"},
            new string[2] { "TCHAR", "CHAR"},
            new string[2] { "LPTSTR", "LPSTR"},
            new string[2] { "LPCTSTR", "LPCSTR"},
            new string[2] { "LPTSTR", "PSTR"},
            new string[2] { "LPCTSTR", "PCSTR"},
            new string[2] { "LPTSTR", "PCHAR"}
        };

        /// <summary>
        /// Used for CharReplaceWith = 2: the two char rows map to 'char_CHANGE_ME', and the pointer
        /// rows are the same as in the TCHAR table.
        /// </summary>
        private string[][] mVariables_CHANGE_ME =
        {
            new string[2] { "char_CHANGE_ME", "char"},
            new string[2] { "char_CHANGE_ME", "CHAR"},
            new string[2] { "LPTSTR", "LPSTR"},
            new string[2] { "LPCTSTR", "LPCSTR"},
            new string[2] { "LPTSTR", "PSTR"},
            new string[2] { "LPCTSTR", "PCSTR"},
            new string[2] { "LPTSTR", "PCHAR"}
        };

        /// <summary>
        /// Prefix that marks replacements not to be applied automatically. Because it is static, it
        /// is already set when the instance initializer of mFunctions concatenates it.
        /// </summary>
        static string msManual = "[Manual]";
        /// <summary>
        /// Column 0 is the replacement; columns 1 and 2 are names searched for, and an empty column
        /// is never searched. Several rows can share a replacement, such as the four rows mapping
        /// to '_tcsicmp', and a lookup returns the first row that contains the matched name.
        /// </summary>
        private string[][] mFunctions =
        {
            new string[3] { "_cgetts", "_cgets", "_cgets"},
            new string[3] { "_cputts", "_cputs", "_cputs"},
            new string[3] { "_fgettc", "fgetc", "fgetc"},
            new string[3] { "_fgettchar", "_fgetchar", "_fgetchar"},
            new string[3] { "_fgetts", "fgets", "fgets"},
            new string[3] { "_fputtc", "fputc", "fputc"},
            new string[3] { "_fputtchar", "_fputchar", "_fputchar"},
            new string[3] { "_fputts", "fputs", "fputs"},
            new string[3] { "_ftprintf", "fprintf", "fprintf"},
            new string[3] { "_ftscanf", "fscanf", "fscanf"},
            new string[3] { "_gettc", "getc", "getc"},
            new string[3] { "_gettch", "_getch", "_getch"},
            new string[3] { "_gettchar", "getchar", "getchar"},
            new string[3] { "_gettche", "_getche", "_getche"},
            new string[3] { "_getts", "gets", "gets"},
            new string[3] { "_istalnum", "isalnum", "_ismbcalnum"},
            new string[3] { "_istalpha", "isalpha", "_ismbcalpha"},
            new string[3] { "_istascii", "isascii", "isascii"},
            new string[3] { "_istcntrl", "iscntrl", "iscntrl"},
            new string[3] { "_istdigit", "isdigit", "_ismbcdigit"},
            new string[3] { "_istgraph", "isgraph", "_ismbcgraph"},
            new string[3] { "_istlead", "", "_ismbblead"},
            new string[3] { "_istleadbyte", "", "isleadbyte"},
            new string[3] { "_istlegal", "", "_ismbclegal"},
            new string[3] { "_istlower", "islower", "_ismbclower"},
            new string[3] { "_istprint", "isprint", "_ismbcprint"},
            new string[3] { "_istpunct", "ispunct", "_ismbcpunct"},
            new string[3] { "_istspace", "isspace", "_ismbcspace"},
            new string[3] { "_istupper", "isupper", "_ismbcupper"},
            new string[3] { "_istxdigit", "isxdigit", "isxdigit"},
            new string[3] { "_itot", "_itoa", "itoa"},
            new string[3] { "_ltot", "_ltoa", "ltoa"},
            new string[3] { "_puttc", "putc", "putc"},
            new string[3] { "_puttch", "_putch", "_putch"},
            new string[3] { "_puttchar", "putchar", "putchar"},
            new string[3] { "_putts", "puts", "puts"},
            new string[3] { "_sctprintf", "_scprintf", "_scprintf"},
            new string[3] { "_sntprintf", "_snprintf", "_snprintf"},
            new string[3] { "_sntscanf", "_snscanf", "_snscanf"},
            new string[3] { "_stprintf", "sprintf", "sprintf"},
            new string[3] { "_stscanf", "sscanf", "sscanf"},
            new string[3] { "_taccess", "_access", "access"},
            new string[3] { "_tasctime", "asctime", "asctime"},
            new string[3] { "_tccpy", "", "_mbccpy"},
            new string[3] { "_tchdir", "_chdir", "chdir"},
            new string[3] { "_tclen", "", "_mbclen"},
            new string[3] { "_tchmod", "_chmod", "chmod"},
            new string[3] { "_tcprintf", "_cprintf", "_cprintf"},
            new string[3] { "_tcreat", "_creat", "creat"},
            new string[3] { "_tcscanf", "_cscanf", "_cscanf"},
            new string[3] { "_tcscat", "strcat", "_mbscat"},
            new string[3] { "_tcschr", "strchr", "_mbschr"},
            new string[3] { "_tcslen", "strlen", ""},
            new string[3] { "_tcsclen", "", "_mbslen"},
            new string[3] { "_tcscmp", "strcmp", "_mbscmp"},
            new string[3] { "_tcsicmp", "_stricmp", "_mbsicmp"},
            new string[3] { "_tcsicmp", "strcmpi", ""},
            new string[3] { "_tcsicmp", "_strcmpi", ""},
            new string[3] { "_tcsicmp", "stricmp", ""},
            new string[3] { "_tcscoll", "strcoll", "_mbscoll"},
            new string[3] { "_tcscpy", "strcpy", "_mbscpy"},
            new string[3] { "_tcscspn", "strcspn", "_mbscspn"},
            new string[3] { "_tcsdec", "_strdec", "_mbsdec"},
            new string[3] { "_tcsdup", "_strdup", "_mbsdup"},
            new string[3] { "_tcsdup", "strdup", ""},
            new string[3] { "_tcserror", "strerror", "strerror"},
            new string[3] { "_tcsftime", "strftime", "strftime"},
            new string[3] { "_tcsicoll", "_stricoll", "_mbsicoll"},
            new string[3] { "_tcsinc", "_strinc", "_mbsinc"},
            new string[3] { "_tcslwr", "_strlwr", "_mbslwr"},
            new string[3] { "_tcslwr", "strlwr", ""},
            new string[3] { "_tcsnbcnt", "_strncnt", "_mbsnbcnt"},
            new string[3] { "_tcsnccnt", "", "_mbsnccnt"},
            new string[3] { "_tcsncat", "strncat", "_mbsnbcat"},
            new string[3] { "_tcsnccat", "", "_mbsncat"},
            new string[3] { "_tcsncmp", "strncmp", "_mbsnbcmp"},
            new string[3] { "_tcsnccmp", "", "_mbsncmp"},
            new string[3] { "_tcsnccoll", "_strncoll", "_mbsncoll"},
            new string[3] { "_tcsncpy", "strncpy", "_mbsnbcpy"},
            new string[3] { "_tcsnccpy", "", "_mbsncpy"},
            new string[3] { "_tcsnicmp", "_strnicmp", "_mbsnbicmp"},
            new string[3] { "_tcsnicmp", "strnicmp", ""},
            new string[3] { "_tcsncicmp", "", "_mbsnicmp"},
            new string[3] { "_tcsnicoll", "_strnicoll", "_mbsnbicoll"},
            new string[3] { "_tcsncicoll", "", "_mbsnicoll"},
            new string[3] { "_tcsnset", "_strnset", "_mbsnbset"},
            new string[3] { "_tcsncset", "", "_mbsnset"},
            new string[3] { "_tcsnextc", "_strnextc", "_mbsnextc"},
            new string[3] { "_tcsninc", "_strninc", "_mbsninc"},
            new string[3] { "_tcspbrk", "strpbrk", "_mbspbrk"},
            new string[3] { "_tcsspnp", "_strspnp", "_mbsspnp"},
            new string[3] { "_tcsrchr", "strrchr", "_mbsrchr"},
            new string[3] { "_tcsrev", "_strrev", "_mbsrev"},
            new string[3] { "_tcsset", "_strset", "_mbsset"},
            new string[3] { "_tcsspn", "strspn", "_mbsspn"},
            new string[3] { "_tcsstr", "strstr", "_mbsstr"},
            new string[3] { "_tcstod", "strtod", "strtod"},
            new string[3] { "_tcstoi64", "_strtoi64", "_strtoi64"},
            new string[3] { "_tcstok", "strtok", "_mbstok"},
            new string[3] { "_tcstol", "strtol", "strtol"},
            new string[3] { "_tcstoui64", "_strtoui64", "_strtoui64"},
            new string[3] { "_tcstoul", "strtoul", "strtoul"},
            new string[3] { "_tcsupr", "_strupr", "_mbsupr"},
            new string[3] { "_tcsupr", "strupr", ""},
            new string[3] { "_tcsxfrm", "strxfrm", "strxfrm"},
            new string[3] { "_tctime", "ctime", "ctime"},
            new string[3] { "_tctime64", "_ctime64", "_ctime64"},
            new string[3] { "_texecl", "_execl", "_execl"},
            new string[3] { "_texecle", "_execle", "_execle"},
            new string[3] { "_texeclp", "_execlp", "_execlp"},
            new string[3] { "_texeclpe", "_execlpe", "_execlpe"},
            new string[3] { "_texecv", "_execv", "_execv"},
            new string[3] { "_texecve", "_execve", "_execve"},
            new string[3] { "_texecvp", "_execvp", "_execvp"},
            new string[3] { "_texecvpe", "_execvpe", "_execvpe"},
            new string[3] { "_tfdopen", "_fdopen", "_fdopen"},
            new string[3] { "_tfindfirst", "_findfirst", "_findfirst"},
            new string[3] { "_tfindnext", "_findnext", "_findnext"},
            new string[3] { "_tfindnext64", "_findnext64", "_findnext64"},
            new string[3] { "_tfindnexti64", "_findnexti64", "_findnexti64"},
            new string[3] { "_tfopen", "fopen", "fopen"},
            new string[3] { "_tfreopen", "freopen", "freopen"},
            new string[3] { "_tfsopen", "_fsopen", "_fsopen"},
            new string[3] { "_tfullpath", "_fullpath", "_fullpath"},
            new string[3] { "_tgetcwd", "_getcwd", "getcwd"},
            new string[3] { "_tgetdcwd", "_getdcwd", "_getdcwd"},
            new string[3] { "_tgetenv", "getenv", "getenv"},
            new string[3] { "_tmain", "main", "main"},
            new string[3] { "_tmakepath", "_makepath", "_makepath"},
            new string[3] { "_tmkdir", "_mkdir", "mkdir"},
            new string[3] { "_tmktemp", "_mktemp", "mktemp"},
            new string[3] { "_topen", "_open", "_open"},
            new string[3] { "_totlower", "tolower", "_mbctolower"},
            new string[3] { "_totupper", "toupper", "_mbctoupper"},
            new string[3] { "_tperror", "perror", "perror"},
            new string[3] { "_tpopen", "_popen", "_popen"},
            new string[3] { "_tprintf", "printf", "printf"},
            new string[3] { "_tputenv", "_putenv", "putenv"},
            new string[3] { "_tremove", "remove", "remove"},
            new string[3] { "_trename", "rename", "rename"},
            new string[3] { "_trmdir", "_rmdir", "rmdir"},
            new string[3] { "_tsearchenv", "_searchenv", "_searchenv"},
            new string[3] { "_tscanf", "scanf", "scanf"},
            new string[3] { "_tsetlocale", "setlocale", "setlocale"},
            new string[3] { "_tsopen", "_sopen", "sopen"},
            new string[3] { "_tspawnl", "_spawnl", "_spawnl"},
            new string[3] { "_tspawnle", "_spawnle", "_spawnle"},
            new string[3] { "_tspawnlp", "_spawnlp", "_spawnlp"},
            new string[3] { "_tspawnlpe", "_spawnlpe", "_spawnlpe"},
            new string[3] { "_tspawnv", "_spawnv", "_spawnv"},
            new string[3] { "_tspawnve", "_spawnve", "_spawnve"},
            new string[3] { "_tspawnvp", "_spawnvp", "_spawnvp"},
            new string[3] { "_tspawnvpe", "_spawnvpe", "_spawnvpe"},
            new string[3] { "_tsplitpath", "_splitpath", "_splitpath"},
            new string[3] { "_tstat", "_stat", "_stat"},
            new string[3] { "_tstat64", "_stat64", "_stat64"},
            new string[3] { "_tstati64", "_stati64", "_stati64"},
            new string[3] { "_tstof", "atof", "atof"},
            new string[3] { "_tstrdate", "_strdate", "_strdate"},
            new string[3] { "_tstrtime", "_strtime", "_strtime"},
            new string[3] { "_tsystem", "system", "system"},
            new string[3] { "_ttempnam", "_tempnam", "_tempnam"},
            new string[3] { "_ttmpnam", "tmpnam", "tmpnam"},
            new string[3] { "_ttoi", "atoi", "atoi"},
            new string[3] { "_ttoi64", "_atoi64", "_atoi64"},
            new string[3] { "_ttol", "atol", "atol"},
            new string[3] { "_tunlink", "_unlink", "unlink"},
            new string[3] { "_tutime", "_utime", "_utime"},
            new string[3] { "_tutime64", "_utime64", "_utime64"},
            new string[3] { "_tWinMain", "WinMain", "WinMain"},
            new string[3] { "_ui64tot", "_ui64toa", "_ui64toa"},
            new string[3] { "_ultot", "_ultoa", "ultoa"},
            new string[3] { "_ungettc", "ungetc", "ungetc"},
            new string[3] { "_ungettch", "_ungetch", "_ungetch"},
            new string[3] { "_vftprintf", "vfprintf", "vfprintf"},
            new string[3] { "_vsctprintf", "_vscprintf", "_vscprintf"},
            new string[3] { "_vsntprintf", "_vsnprintf", "_vsnprintf"},
            new string[3] { "_vstprintf", "vsprintf", "vsprintf"},
            new string[3] { "_vtprintf", "vprintf", "vprintf"},
            new string[3] { "_tfinddata_t", "_finddata_t", ""},
            new string[3] { "CharLower", "AnsiLower", ""},
            new string[3] { "CharUpper", "AnsiUpper", ""},
            new string[3] { "constPtr", "kszPtr", ""},
            new string[3] { "TSTDSTRING", "std::string", ""},
            new string[3] { "_tpgmptr", "_pgmptr", "pgmptr"},

            new string[3] { "_T({0})", "__FILE__", ""},
            new string[3] { "_T({0})", "__DATE__", ""},
            new string[3] { "_T({0})", "__TIME__", ""},
            new string[3] { "_T({0})", "__TIMESTAMP__", ""},

            new string[3] { "_topen", "open", "open"},

            /////////////////////////////////////////
            // Manual fix is required.
            new string[3] { msManual + "Manual fix is required. Change to tcharLength and update code to handle string length instead of byte length.", "physMbBytes", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "IsDBCSLeadByte", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "IsDBCSLeadByteEx", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "WideCharToMultiByte", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "MultiByteToWideChar", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "mbstowcs", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "wcstombs", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "mbtowc", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code. Use _mbstrlen for ansi and _tcsclen for Unicode.", "_mbstrlen", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "mbCIFstrlen", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "GetProcAddress", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "getSymbolAddress", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "_lopen", ""},
            new string[3] { msManual + "Manual fix is required. Ensure last argument is size in TCHARs.", "GetDateFormat", ""},
            new string[3] { msManual + "Manual fix is required. Ensure last argument is size in TCHARs.", "GetTimeFormat", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code and use CP_WINUNICODE.", "CP_WINANSI", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "SetControlText", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "malloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "calloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "realloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "alloca", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "acdbAlloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "_alloca", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "acMalloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "acad_malloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "acdbAllocInline", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "StackMalloc", ""},
            new string[3] { msManual + "Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", "memcmp", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that last argument is number of TCHARs.", "get_rc_string", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "OpenFile", ""},
            new string[3] { msManual + "Manual fix is required. If this allocation is for string use acutNewString and pass number of chars as second argument.", "acutNewBuffer", ""},
            new string[3] { msManual + "Manual fix is required. If this allocation is for string use newString and pass number of chars as second argument.", "newBuffer", ""},
            new string[3] { msManual + "Manual fix is required. If this allocation is for string use newAcDbString and pass number of chars as second argument.", "newAcDbBuffer", ""},
            new string[3] { msManual + "Manual fix is required. If this deallocation is for string use acutDelString.", "acutDelBuffer", ""},
            new string[3] { msManual + "Manual fix is required. If this deallocation is for string use delString.", "delBuffer", ""},
            new string[3] { msManual + "Manual fix is required. If this deallocation is for string use freeAcDbString.", "freeAcDbBuffer", ""},
            new string[3] { msManual + "Manual fix is required. Verify the code.", "sizeof", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the buffer size is in bytes.", "RegQueryValueEx", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the buffer size is in bytes.", "RegQueryValue", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the buffer size is in bytes.", "RegQueryMultipleValues", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the buffer size is in bytes.", "RegSetValueEx", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the buffer size is in bytes.", "RegSetValue", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that the size is in TCHARs.", "GetProfileString", ""},
            new string[3] { msManual + "Manual fix is required. Ensure that Ansi string is passed.", "WinExec", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2BSTR", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2COLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2CW", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2OLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2W", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2A", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2BSTR", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2CA", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2CW", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2W", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2A", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2BSTR", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2CA", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2COLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2OLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2CT", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "A2T", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2CT", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "OLE2T", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2A", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2BSTR", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2CA", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2COLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2CW", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2OLE", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "T2W", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2CT", ""},
            new string[3] { msManual + "Manual fix is required. ifdef the code.", "W2T", ""},
        };
        
        /// <summary>
        /// The literal part of the Find pattern, used as written when the Literals bit is set;
        /// GetTextToReplace has no table for literal matches.
        /// </summary>
        private string msLiteralsToSearch = ":q";
    }
}
