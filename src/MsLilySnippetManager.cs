/*
 * Keeps the user's LilyPond snippets as raw strings in a StringCollection. Each snippet is
 * identified by the word after "Name:" on its "% Name:" header line and typed by a bracketed tag,
 * such as [wrapper], after that name. Lookups in Find, FindIndex and Update compare that extracted
 * name exactly, so the first snippet with a given name wins. Most mutators take a propogate flag
 * that, when true, sends Snippets_Refresh through the add-in's Dispatcher. The collection is saved
 * and loaded with BinaryFormatter to a file in the user's Personal folder, and
 * SnippetLibraryBinder restricts loading to the collection's own types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Windows.Forms;

namespace MsLily
{
    public class MsLilySnippetManager
    {
        /// <summary>
        /// Matches a whole header line, such as "% Name: Tune [wrapper]", from optional leading
        /// whitespace to the end of the line.
        /// </summary>
        private string regex_nameline_ = @"\s*\%\s*Name:\s*.*$";
        /// <summary>
        /// The lookbehind captures only the word characters after "Name:", so "% Name: Tune
        /// [wrapper]" gives "Tune".
        /// </summary>
        private string regex_name_ = @"(?<=Name:\s*)\w+";
        /// <summary>
        /// Matches a word directly before a closing bracket; Type takes the first such word
        /// anywhere in the snippet as its type.
        /// </summary>
        private string regex_type_ = @"\w+(?=\])";
        /// <summary>
        /// Matches a copy suffix such as COPY or COPY3, so that Copy can strip it and copies of
        /// copies reuse the base name.
        /// </summary>
        private string regex_copycutter_ = @"COPY\d*";
        /// <summary>
        /// Starts with a backslash because the constructor prefixes it with the Personal folder
        /// path.
        /// </summary>
        private string filename_ = @"\MsLilySnippetLibrary.bin";

        public StringCollection Snippets;
        private MsLilyAddIn MSL;
        private Regex RegexNameline;
        private Regex RegexName;
        private Regex RegexType;
        private Regex RegexCopyCutter;
        private List<string> WrapperList;
        /// <summary>
        /// This is set while SetDefaultWrapper dispatches Snippets_ReloadCurrent. While it is true,
        /// SetDefaultWrapper and ValidateWrapperCode return at once, so a reload they trigger does
        /// not re-enter them.
        /// </summary>
        private bool propogatingDefaultWrapper_ = false;

        public string filename
        {
            get { return filename_; }
            set { filename_ = value; }
        }

        public bool propogatingDefaultWrapper
        {
            get { return propogatingDefaultWrapper_; }
            set { propogatingDefaultWrapper_ = value; }
        }

        public MsLilySnippetManager()
        {
            Snippets = new StringCollection();
            WrapperList = new List<string>();
            MSL = Globals.MsLilyAddIn;
            // Appends to the current value, giving the Personal folder path followed by
            // \MsLilySnippetLibrary.bin.
            filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + filename;

            // Multiline makes $ in the name-line pattern stop at the end of a line rather than at
            // the end of the snippet.
            RegexNameline = new Regex(regex_nameline_, RegexOptions.Multiline);
            RegexName = new Regex(regex_name_, RegexOptions.Multiline);
            RegexType = new Regex(regex_type_, RegexOptions.Multiline);
            RegexCopyCutter = new Regex(regex_copycutter_, RegexOptions.Multiline);
        }

        /// <summary>
        /// Builds a new snippet, appends it and returns its raw text. When no name is given, it
        /// tries NewSnippet1, NewSnippet2 and so on until Find returns empty.
        /// </summary>
        public string Add(string name = "", SnippetType snt = SnippetType.Simple, bool propogate = true
            , string code = "")
        {
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Add() begins");

            // establish unique name
            if (string.IsNullOrEmpty(name))
            {
                int counter = 1;
                do
                {
                    name = "NewSnippet" + counter;
                    counter++;
                }
                while (!string.IsNullOrEmpty(Find(name)));
            }

            // create raw text
            string rawsnippet = code;
            // If the supplied code already has a Name header, it is stored as it is and name is
            // unused. Otherwise a header is prepended, with a blank line before any code.
            if (string.IsNullOrEmpty( GetName(code) ) )
            {
                rawsnippet = "% Name: " + name;
                if (code.Length > 0)
                    rawsnippet = rawsnippet + Environment.NewLine + Environment.NewLine + code;
            }
            
            // add
            int index = Snippets.Add(rawsnippet);            
            // SetType stores its rewrite through Update, which replaces the first snippet with
            // this name, so the string Add returns is the text before the tag was added.
            SetType(Snippets[index], snt);

            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);

            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Add() ends");
            return rawsnippet;
        }

        public string Copy(string name, bool propogate = true)
        {
            // For example, copying "TuneCOPY2" strips the suffix to "Tune", then tries TuneCOPY,
            // TuneCOPY2, TuneCOPY3 and so on until Find finds none.
            string firstname = RegexCopyCutter.Replace(name, "");
            string fullName = firstname + "COPY";
            int counter = 2;
            string ss = Find(fullName);
            while (!string.IsNullOrEmpty(ss))
            {
                fullName = firstname + "COPY" + counter;
                counter++;
                ss = Find(fullName);
            }
            ss = Find(name);
            // The copy is the original text with every word after "Name:" replaced by the new
            // name; it is appended, so the original keeps its place.
            ss = RegexName.Replace(ss, fullName);
            Snippets.Add(ss);
            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);
            return fullName;
        }

        public void Remove(string name, bool propogate = true)
        {
            // Walks from the end, so removing an entry does not skip the one that slides into its
            // slot, and adjacent entries with the same name are all removed.
            for (int i = Snippets.Count - 1; i >= 0; i--)
            {
                if (string.Equals(GetName(Snippets[i]), name))
                {
                    Snippets.RemoveAt(i);
                }
            }

            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);
        }

        /// <summary>
        /// Returns the first full header line, or "" when there is none; a null snippet makes Match
        /// throw, which is logged and also yields "".
        /// </summary>
        public string GetNameLine(string sn)
        {
            string ret = "";
            try
            {
                var match = RegexNameline.Match(sn);
                ret = match.Value;
            }
            catch (Exception e)
            { MSL.LogError("MsLilySnippetManager::GetNameLine()", "Caught exception during regex search: " + e.Message); }
            return ret;
        }

        /// <summary>
        /// Returns "" for a snippet with no Name header, and regex errors are logged and also give
        /// "".
        /// </summary>
        public string GetName(string sn)
        {
            string ret = "";
            try
            {
                var match = RegexName.Match(sn);
                ret = match.Value;
            }
            catch (Exception e)
            { MSL.LogError("MsLilySnippetManager::GetName()", "Caught exception during regex search: " + e.Message); }
            return ret;
        }

        /// <summary>
        /// Rebuilds and returns the shared WrapperList, so every caller holds the same list
        /// instance, which the next call clears and refills.
        /// </summary>
        public List<string> GetWrapperNames()
        {
            WrapperList.Clear();
            foreach (string sn in Snippets)
            {
                if (Type(sn) == SnippetType.Wrapper)
                {
                    WrapperList.Add(GetName(sn));
                }
            }

            return WrapperList;
        }

        /// <summary>
        /// Returns the first snippet whose name equals name exactly, with case counting, or "" when
        /// none does or name is null or empty. Add and Copy rely on "" to detect a free name.
        /// </summary>
        public string Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";

            foreach (string sn in Snippets)
            {
                if (string.Equals(GetName(sn), name))
                {
                    return sn;
                }
            }
            return "";
        }

        /// <summary>
        /// Unlike Find, an empty name is not rejected, and it matches the first snippet that has no
        /// header.
        /// </summary>
        public int FindIndex(string name)
        {
            for (int i = 0; i < Snippets.Count; i++)
            {
                if (string.Equals(GetName(Snippets[i]), name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the first stored snippet whose name matches sn's own name. If sn's header names
        /// a snippet that is not stored, nothing is replaced and the failure is only logged.
        /// </summary>
        public void Update(string sn, bool propogate = true)
        {
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Update(string, bool) begins");

            string name = GetName(sn);
            bool found = false;
            for (int i = 0; i < Snippets.Count; i++)
            {
                if (string.Equals(GetName(Snippets[i]), name))
                {
                    found = true;
                    Snippets[i] = sn;
                    break;
                }
            }
            if (!found)
                MSL.LogError("MsLilySnippetManager::Update(string, bool)", "Failed to update [" + name + "] - couldn't be found!");

            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);

            // Rebuilds WrapperList so that it reflects a type change just stored; the returned
            // list is not needed here.
            GetWrapperNames();
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Update(string, bool) ends");
        }

        /// <summary>
        /// Looks up by the given name rather than by the name inside value, so this overload can
        /// store a renamed snippet in the old one's slot.
        /// </summary>
        public void Update(string name, string value, bool propogate = true)
        {
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Update(string, string, bool) begins");

            bool found = false;
            for (int i = 0; i < Snippets.Count; i++)
            {
                if (string.Equals(GetName(Snippets[i]), name))
                {
                    found = true;
                    Snippets[i] = value;
                    break;
                }
            }
            if (!found)
                MSL.LogError("MsLilySnippetManager::Update(string, string, bool)", "Failed to update [" + name + "] - couldn't be found!");

            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);

            GetWrapperNames();
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::Update(string, string, bool) ends");
        }

        public SnippetType Type(string sn)
        {
            // Only the first word before a "]" is examined. "% Name: Tune [wrapper]" gives
            // Wrapper, while a missing tag or an unlisted one, including a differently cased
            // "[Wrapper]", gives Simple.
            Match m = RegexType.Match(sn);
            if (!m.Success)
                // if no tag is detected, simple snippet
                return SnippetType.Simple;
            else
            {
                string val = m.Value;
                if (string.Equals(val, "advanced"))
                    return SnippetType.Advanced;
                else if (string.Equals(val, "template"))
                    return SnippetType.Template;
                else if (string.Equals(val, "wrapper"))
                    return SnippetType.Wrapper;
                else // something's gone wrong
                    return SnippetType.Simple;
            }
        }

        public string TypeString(string sn)
        {
            return TypeToString(Type(sn));
        }

        /// <summary>
        /// Yields the lowercase tags that Type recognises, so the four listed types round-trip
        /// between the two methods.
        /// </summary>
        public string TypeToString(SnippetType snt)
        {
            string ret = "";
            switch (snt)
            {
                case SnippetType.Simple:
                    ret = "simple";
                    break;
                case SnippetType.Advanced:
                    ret = "advanced";
                    break;
                case SnippetType.Template:
                    ret = "template";
                    break;
                case SnippetType.Wrapper:
                    ret = "wrapper";
                    break;
                default:
                    ret = "";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the snippet with its header tag changed to snt and stores it through Update,
        /// which matches by name. If the type already matches, or Type throws, sn comes back
        /// unchanged and nothing is stored.
        /// </summary>
        public string SetType(string sn, SnippetType snt, bool propogate = true)
        {
            MSL.Log(LogLevels.SnippetManager, "stringManager::SetType() begins");

            try
            {
                MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::SetType() checking type of incoming snippet");
                if (Type(sn) == snt)
                {
                    MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::SetType() ends - snippet is already target type");
                    return sn;
                }
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::SetType() aborting due to exception on Type() calls: " + e.Message);
                return sn;
            }
            
            try
            {
                // get current type
                string cursnt = TypeString(sn);
                string newsnt = TypeToString(snt);

                // rewrite header
                if (cursnt != "simple")
                {
                    // Tagged to tagged: "% Name: Tune [advanced]" becomes "% Name: Tune
                    // [wrapper]".
                    if (newsnt != "simple")
                    {
                        // Only the first match, the tag on the header line, is replaced.
                        sn = RegexType.Replace(sn, newsnt, 1);
                    }
                    else
                    {
                        // Tagged to simple: the " [tag]" text after the header start is cut out.
                        // cursnt.Length + 3 covers the space and both brackets, so " [advanced]"
                        // removes 8 + 3 = 11 characters.
                        int firstchar = sn.IndexOf(GetNameLine(sn));
                        // assumes no parens or wildcard in names, because bad
                        int c = sn.IndexOf(GetName(sn), firstchar);
                        int d = sn.IndexOf(" [" + cursnt + "]", firstchar);
                        sn = sn.Remove(d, cursnt.Length + 3);
                    }                    
                }
                else
                {
                    // Simple to tagged: the name word is replaced by itself plus the tag, so "%
                    // Name: Tune" becomes "% Name: Tune [wrapper]".
                    sn = RegexName.Replace(sn, GetName(sn) + " [" + newsnt + "]");
                }

                // A snippet no longer than its header line plus one character counts as empty, so
                // it gets the add-in's default wrapper text as its body.
                if (string.Equals(newsnt, "wrapper") && sn.Length <= (GetNameLine(sn).Length + 1))
                {
                    // 2 options: append empty markup line or full simpleWrapper string
                    sn = sn + Environment.NewLine + Environment.NewLine + MSL.msl_LyTemplate_SimpleSnippetWrapper;
                }
                else if (string.Equals(newsnt, "advanced") || string.Equals(newsnt, "template"))
                {
                    // 2 options: append empty markup line or full simpleWrapper string
                    if (sn.Length <= (GetNameLine(sn).Length + 1))
                    {
                        // create a simple wrapper from the default
                        sn = sn + Environment.NewLine + Environment.NewLine +
                            MSL.msl_LyTemplate_SimpleSnippetWrapper.Replace(
                                MSL.msl_LyTag_SimpleCodePlaceholder,
                                    MSL.msl_LyTemplate_Simple);
                    }
                }

                // Stored without propogating, so at most one refresh is dispatched, just below.
                Update(sn, false);

                // update display
                if (propogate)
                    MSL.Dispatcher( CoreMessage.Snippets_Refresh);


            }
            catch (Exception e)
            { MSL.LogError("MsLilySnippetManager::SetType()", "Caught exception: " + e.Message); }

            MSL.Log(LogLevels.SnippetManager, "stringManager::SetType() ends");
            return sn;
        }

        /// <summary>
        /// Set the default wrapper snippet to be Name - null "" to remove.
        /// </summary>
        /// <param name="Name"></param>
        public void SetDefaultWrapper(string Name)
        {
            // flag to avoid refill/resetTypes loop where this method is the first step:
            if (propogatingDefaultWrapper) return;

            // An unknown name is logged, and the blank is stored below in its place.
            if (!string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Find(Name)))
            {
                // if this name is invalid
                MSL.LogError("MsLilySnippetManager::SetDefaultWrapper()", "Rec'd request for snippet named '" + Name + "', which couldn't be found");
                Name = "";
            }

            // store requested value
            MSL.msl_DefaultAdvancedWrapper = Name;

            // flag to avoid other loop, etc:
            propogatingDefaultWrapper = true;

            // run a form-wide refresh and a types reset:
            MSL.Dispatcher( CoreMessage.Snippets_ReloadCurrent);

            // release the lock:
            propogatingDefaultWrapper = false;
        }

        /// <summary>
        /// Only warns the user and changes nothing. It shows a message box when the snippet lacks
        /// \version or \score, or else when it lacks the add-in's code placeholder, and it reports
        /// only the first failing check.
        /// </summary>
        public void ValidateWrapperCode(string sn)
        {
            // flag to avoid refill/resetTypes loop where this method is the first step:
            if (propogatingDefaultWrapper) return;

            if (!sn.Contains(@"\version") || !sn.Contains(@"\score"))
            {
                MessageBox.Show(
                          "You have set this Snippet as the default, but it needs \\version and \\score blocks."
                    + Environment.NewLine
                    + "You'll need to provide both of these, or your Wrapper just won't work."
                    + Environment.NewLine + Environment.NewLine
                    + "MsLily can give you a sample Wrapper to tweak: "
                    + Environment.NewLine
                    + @"press 'New' then set the 'Wrapper' radio button.");
                return;
            }

            if (!sn.Contains(MSL.msl_LyTag_SimpleCodePlaceholder))
            {
                MessageBox.Show(
                          "You have set this Snippet as default, but it lacks the Simple Code Placeholder."
                    + Environment.NewLine
                    + @"Without it, this wrapper will not wrap your code from the Simple Editor Tab!"
                    + Environment.NewLine + Environment.NewLine
                    + "To fix this, click inside a \\score {...} block and press the Placeholder button.");
                return;
            }
        }

        /// <summary>
        /// Writes the whole collection to fn, or to filename when fn is empty, and overwrites any
        /// existing file. An error opening the file propagates to the caller, while a serialization
        /// error is logged, shown to the user and turned into false.
        /// </summary>
        public bool ExportCollection(string fn = "")
        {
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::ExportCollection() begins.");
            
            if (string.IsNullOrEmpty(fn)) fn = filename;

            bool ret = true;
            Stream stream = new FileStream(fn,
                                     FileMode.Create,
                                     FileAccess.Write,
                                     FileShare.None);
            try
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, Snippets);
            }
            catch
            {
                MSL.LogError("MsLilySnippetManager::ExportCollection()", "Error serializing data");
                ret = false;
            }
            finally
            {
                // The stream is disposed even when Serialize fails, so the file is not left open.
                stream.Dispose();
            }

            if (ret)
            {
                MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::ExportCollection() ends - wrote to " + fn);
            }
            else
            {
                MessageBox.Show(@"Unfortunately, the Snippet Manager could not save your Snippets Library! Please send a bug report and mention error SM_1001.", @"MsLily");
            }
            // Returns false when serialization failed, after the message box and the log.
            return ret;
        }

        public void ImportCollection(bool propogate = true)
        {
            // On first run with no library file there is nothing to load, so the empty collection
            // created by the constructor is kept.
            if (MSL.msl_FirstRun && !File.Exists(filename))
            {
                MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::ImportCollection() ends early - no library exists yet (first run)");
                return;
            }
           
            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::ImportCollection() reading from " + filename);
            IFormatter formatter;
            Stream stream;
            try
            {
                formatter = new BinaryFormatter();
                // The binder limits the types that deserialization may create to those a
                // StringCollection is serialized as.
                formatter.Binder = new SnippetLibraryBinder();
                stream = new FileStream(filename,
                                         FileMode.Open,
                                         FileAccess.Read,
                                         FileShare.Read);
            }
            catch
            {
                MSL.LogError("MsLilySnippetManager::ImportCollection()", "Error opening stream for reading");
                MessageBox.Show("Unfortunately, MsLily could not load your Snippets Library!"
                    + Environment.NewLine + "Please send a bug report with your log."
                    + Environment.NewLine + "To retry, use the Import button on the Snippets tab.");
                return;
            }

            try
            {
                // Replaces Snippets wholesale; if deserialization throws, the previous collection
                // stays in place.
                Snippets = (StringCollection)formatter.Deserialize(stream);
                MSL.Log(LogLevels.SnippetManager, "  Snippets read: " + Snippets.Count);
            }
            catch
            {
                MSL.LogError("MsLilySnippetManager::ImportCollection()", "Error reading items from loaded object.");
                MessageBox.Show("Unfortunately, MsLily could not load your Snippets Library!"
                    + Environment.NewLine + "Please send a bug report with your log."
                    + Environment.NewLine + "To try and load this manually, use the Import button on the Snippets tab.");
            }
            // The stream is closed on both the success and failure paths, and the refresh below
            // runs after a failed read as well.
            stream.Close();

            // update display
            if (propogate)
                MSL.Dispatcher( CoreMessage.Snippets_Refresh);

            MSL.Log(LogLevels.SnippetManager, "MsLilySnippetManager::ImportCollection() ends.");
        }        
    }

    // only lets the snippet library's own types through deserialization
    internal sealed class SnippetLibraryBinder : SerializationBinder
    {
        /// <summary>
        /// Accepts only the full names of StringCollection, ArrayList, string and object[]. Any
        /// other type name throws SerializationException, which ImportCollection's catch reports as
        /// a load failure.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(StringCollection).FullName
                || typeName == typeof(System.Collections.ArrayList).FullName
                || typeName == typeof(string).FullName
                || typeName == typeof(object[]).FullName)
            {
                // The true argument makes GetType throw rather than return null when the type
                // cannot be loaded.
                return Type.GetType(typeName + ", " + assemblyName, true);
            }
            throw new SerializationException("Unexpected type in snippet library: " + typeName);
        }
    }
}
