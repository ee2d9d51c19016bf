/*
 * Finds where a keyword, or words close to it, appear in running text or a comma-separated tag
 * list, using fuzzy scores from WordsMatching.MatchsMaker. Contains is the entry point: it
 * lowercases the text, strips links and splits it with melratorSplit. It then compares sliding
 * word windows, single words and, through longTailKeyword, longer phrases around the keyword
 * against it with calculate. Each hit becomes a melratorKeyword carrying the sentence that
 * phraseExtractor finds for it, and is merged into the caller's posibleKeywords list. calculate
 * reshapes its first argument with pregatireFraze, which drops prepositions and may strip
 * suffixes; mostUsedWords separately ranks words or n-grams by frequency.
 */
using Multi_Lang_Blaster.melratorYT;
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;

namespace Multi_Lang_Blaster.Misc
{
    /// <summary>
    /// Contains and longTailKeyword change the caller's posibleKeywords list in place.
    /// </summary>
    internal class keywordDistance
    {
        private enum SortOrder { Ascending, Descending }
        /// <summary>
        /// isPrepozitie and pregatireFraze match these words exactly and case-sensitively, so a
        /// capitalised "The" is not treated as one; Contains lowercases its text before any check.
        /// </summary>
        private List<string> prepozitii = new List<string>() { "the", "a", "an", "as", "at", "as", "at", "but", "by", "for", "from", "in", "of", "on", "onto", "per", "with" };

        /// <summary>
        /// Apostrophes are not delimiters, so melratorSplit trims them from word edges after
        /// splitting.
        /// </summary>
        private static readonly char[] delimiters_keep_digits = new char[] { '{', '}', '(', ')', '[', ']', '>', '<', '-', '_',
'=', '+', '|', '/', ':', ';', ' ', ',', '.', '/', '?', '~', '!', '@', '#', '$', '%', '^', '&', '*', ' ', '\r', '\n', '\t'};

        private static readonly char[] delimiters_no_digits = new char[] { '{', '}', '(', ')', '[', ']', '>', '<', '-', '_',
'=', '+', '|', '/', ':', ';', ' ', ',', '.', '/', '?', '~', '!', '@', '#', '$', '%', '^', '&', '*', ' ', '\r', '\n', '\t'};

        /// <summary>
        /// deSufixare takes the first entry, in this order, that a word ends with, so short
        /// suffixes listed early win: "kindness" loses only its final "s", not "ness".
        /// </summary>
        private List<string> sufixe = new List<string>() { "s", "en", "ed", "ing", "er", "est", "ation", "sion", "er", "cian", "ess", "ness", "al", "ary", "ment", "y", "al", "ary", "able", "ly", "y", "ful", "ly", "ize", "ate" };
        public string longTail = "";
        public keywordDistance()
        {
        }
        /// <summary>
        /// Returns true only when the MatchsMaker score of the reshaped s1 against s2 is strictly
        /// above max; an equal score fails. If either string is empty the result is false without
        /// scoring. Only s1 goes through pregatireFraze, so the call is not symmetric: swapping the
        /// arguments can change the result.
        /// </summary>
        public bool calculate(string s1, string s2, double max = 0.65)
        {
            if (s1 != "" && s2 != "")
            {
                s1 = pregatireFraze(s1, s2);
                WordsMatching.MatchsMaker b = new WordsMatching.MatchsMaker(s1, s2, true);


                if (b.Score > max)
                { return true; }
                else
                { return false; }
            }

            else return false;
        }
        /// <summary>
        /// Builds long-tail phrases: runs of title words in which each word of a multi-word keyword
        /// is matched in order at the 0.8 threshold, keeping the title words between hits. A
        /// one-word keyword does nothing. Pass 0 starts at keyword word 0 and pass 1 at keyword
        /// word 1. Pass 1 also prepends the single title word just before its first hit, so that
        /// word takes the place of the skipped keyword word.
        /// </summary>
        public void longTailKeyword(string[] sTitle, string[] sKeyword, string text, List<melratorKeyword> posibleKeywords)
        {
            if (sKeyword.Length > 1)
            {
                try
                {
                    // k holds the pass's starting keyword index, j the keyword word sought next,
                    // and indexCurent the title index of the latest hit, used to measure gaps.
                    int k = 0;
                    int indexCurent = 0;
                    string longtail = "";
                    for (int j = 0; j < 2; j++)
                    {
                        k = j;
                        {
                            for (int i = 0; i < sTitle.Length; i++)
                            {
                                // Once a phrase has started, every later title word is appended
                                // whether it matches or not, so words between hits stay in the
                                // phrase; a hit on an open phrase needs no further append.
                                if (longtail != "")
                                    longtail += " " + sTitle[i];
                                // A preposition in the keyword is stepped over rather than sought,
                                // because title prepositions are never compared below.
                                if (isPrepozitie(sKeyword[j]))
                                {
                                    if (j + 1 < sKeyword.Length)
                                    {
                                        j++;
                                    }
                                }
                                if (!isPrepozitie(sTitle[i]))
                                {
                                    if (calculate(sKeyword[j], sTitle[i], 0.8))
                                    {
                                        if (longtail == "")
                                        {
                                            // Example, assuming these words score above 0.8:
                                            // keyword "best running shoes", title "top running
                                            // shoes sale". Pass 0 finds nothing for "best". Pass 1
                                            // seeks "running" and hits at index 1, prepending
                                            // "top". At index 2 it appends "shoes", which matches
                                            // the last keyword word and yields "top running
                                            // shoes".
                                            if (k != 0)
                                            {
                                                // The text's first word has no word before it.
                                                for (int count = 0; count < k && count < i; count++)
                                                {
                                                    longtail = longtail + " " + sTitle[i - (count + 1)];
                                                }
                                            }
                                            longtail = longtail + " " + sTitle[i];
                                        }
                                        // After the last keyword word has matched, j stays on it,
                                        // so each further hit on that word emits the phrase again,
                                        // including the words appended since.
                                        if (j + 1 < sKeyword.Length)
                                        {
                                            j++;
                                        }
                                        else
                                        {
                                            longtail = longtail.Trim();
                                            melratorKeyword keyword = new melratorKeyword(longtail);
                                            keyword.addFraza(phraseExtractor(longtail, text));
                                            keyword.addSource(melratorKeyword.SourceType.FromLongTailCompetitors);

                                            // Merging depends on how List.Contains compares
                                            // melratorKeyword. An entry reported as contained has
                                            // its occurance raised and gets the new sentence and
                                            // source; a new phrase of three characters or fewer is
                                            // discarded.
                                            if (posibleKeywords.Contains(keyword))
                                            {
                                                posibleKeywords[posibleKeywords.IndexOf(keyword)].occurance++;
                                                posibleKeywords[posibleKeywords.IndexOf(keyword)].addFraza(phraseExtractor(longtail, text));
                                                posibleKeywords[posibleKeywords.IndexOf(keyword)].addSource(keyword.source);
                                            }
                                            else
                                            {
                                                if (keyword.keyword.Length > 3)
                                                {
                                                    posibleKeywords.Add(keyword);
                                                }
                                            }
                                        }
                                        // Records the hit position so the gap check below counts
                                        // unmatched words from here.
                                        indexCurent = i;
                                    }
                                    else
                                    {
                                        // More than three unmatched title words after the last hit
                                        // drops the partial phrase and ends this pass; before the
                                        // first hit there is no gap.
                                        if (longtail != "" && i - indexCurent > 3)
                                        {
                                            j = k;
                                            i = indexCurent;
                                            longtail = "";
                                            break;
                                        }
                                    }
                                }
                            }
                            // The next pass starts afresh, at its own keyword word.
                            j = k;
                            longtail = "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure ends the search for this call after it is logged; phrases already
                    // added stay in posibleKeywords.
                    Win.wn.log(ex.ToString(), "", Win.LogType.Information);
                }
            }
        }
        /// <summary>
        /// Returns the matched phrases or words joined by ", " and sets catePartialMatchuri to the
        /// number of hits. The count can exceed the number of listed items, because repeats are
        /// always counted but not always listed. isTags switches from running text to a
        /// comma-separated tag list. precizieSearch is the threshold for whole-keyword windows,
        /// while word-level checks use 0.65. On any exception it logs, then returns an empty string
        /// and a count of zero.
        /// </summary>
        public string Contains(string text, string keyword, List<melratorKeyword> posibleKeywords, out int catePartialMatchuri, bool isTags = false, double precizieSearch = 0.65)
        {
            try
            {
                // Links are removed before splitting so URL pieces do not become candidate words;
                // removeLinks also turns newlines into periods, which phraseExtractor later treats
                // as sentence ends.
                text = text.ToLower(); text = removeLinks(text);
                keyword = keyword.ToLower();
                string delMatches = "";

                int catePartialMatch = 0;
                string[] parti;
                if (isTags)
                { parti = text.Split(','); }
                else
                {
                    parti = melratorSplit(text);
                }
                string[] cauta = (melratorSplit(keyword));
                bool eofParti = false;
                #region Overall Match
                if (!isTags)
                {
                    // longTailKeyword works on the same split words and adds its phrases to
                    // posibleKeywords, but not to the returned string or the count.
                    longTailKeyword(parti, cauta, text, posibleKeywords);
                    // Six passes start their windows at offsets 0 to 5. A hit skips past its
                    // window, so later offsets realign windows that an earlier pass stepped over.
                    // A phrase found again in another pass raises its occurance in
                    // posibleKeywords.
                    for (int delIndex = 0; delIndex < 6; delIndex++)
                    {
                        eofParti = false;
                        for (int parteIndex = delIndex; parteIndex < parti.Length; parteIndex++)
                        {
                            string phrase = "";
                            // The window covers as many words as the keyword has, and each
                            // preposition inside it stretches the window by one word. Example: a
                            // two-word keyword at parteIndex 3 with parti[3] = "the" takes words
                            // 3, 4 and 5.
                            int i = 0; int toMach = parteIndex + cauta.Length;

                            for (i = parteIndex; i < toMach; i++)
                            {
                                // A word joins the window only while another word follows it, so
                                // the text's last word is never part of a window; reaching it sets
                                // eofParti.
                                if (i + 1 < parti.Length) { if (isPrepozitie(parti[i])) { toMach++; } phrase = phrase + " " + (parti[i]); }
                                else
                                {
                                    eofParti = true;
                                }


                            }
                            phrase = phrase.Trim();

                            if (calculate(keyword.Trim(), phrase, precizieSearch))
                            {
                                melratorKeyword keywordNew = new melratorKeyword(phrase);
                                keywordNew.addFraza(phraseExtractor(phrase, text));
                                keywordNew.addSource(melratorKeyword.SourceType.FromCompetitors);
                                if (posibleKeywords.Contains(keywordNew))
                                {
                                    posibleKeywords[posibleKeywords.IndexOf(keywordNew)].occurance++;
                                    posibleKeywords[posibleKeywords.IndexOf(keywordNew)].addFraza(phraseExtractor(phrase, text));
                                    posibleKeywords[posibleKeywords.IndexOf(keywordNew)].addSource(keywordNew.source);
                                }
                                else
                                {
                                    if (keywordNew.keyword.Length > 3)
                                    {
                                        posibleKeywords.Add(keywordNew);
                                    }
                                }

                                catePartialMatch++;
                                // This is a substring test on the joined string: the phrase is
                                // listed only if its first word does not already appear anywhere
                                // in delMatches, even inside a longer word.
                                if (!delMatches.Contains(parti[parteIndex].Trim()))
                                {
                                    delMatches = delMatches + ", " + phrase;
                                }
                                // Moves past the matched window so its words are not reused by the
                                // next window in this pass; the loop's increment then starts that
                                // window at the first word after it.
                                parteIndex = i - 1;
                            }
                            // The flag ends this offset pass once a window reaches the text's last
                            // word.
                            if (eofParti)
                            {
                                break;
                            }
                        }
                    }


                    // Single-word pass: each text word longer than three characters is scored
                    // against each such keyword word at 0.65. Every hit is counted and listed, so
                    // a repeated word is listed repeatedly.
                    string[] cauta1 = keyword.Split(' ');
                    for (int i = 0; i < parti.Length; i++)
                    {
                        for (int j = 0; j < cauta1.Length; j++)
                        {
                            if (cauta1[j].Length > 3 && parti[i].Length > 3)
                            {
                                if (calculate(parti[i].Trim(), cauta1[j].Trim(), 0.65))
                                {
                                    catePartialMatch++;
                                    delMatches = delMatches + ", " + parti[i];
                                }
                            }
                        }
                    }

                }
                #endregion
                #region Partial matches
                else
                {
                    // Each tag is compared whole against the whole keyword; the substring check on
                    // delMatches keeps a tag from being listed and counted twice.
                    for (int i = 0; i < parti.Length; i++)
                    {
                        if (calculate(parti[i].Trim(), keyword.Trim(), 0.65))
                        {
                            Win.wn.log(parti[i].Trim() + " " + keyword.Trim(), "", Win.LogType.Information);
                            if (!delMatches.Contains(parti[i].Trim()))
                            {
                                delMatches = delMatches + ", " + parti[i].Trim();
                                catePartialMatch++;
                            }
                        }
                    }

                    // Word-level pass over tags: every word hit is counted, but its tag is listed
                    // only once.
                    string[] cauta1 = keyword.Split(' ');
                    for (int i = 0; i < parti.Length; i++)
                    {
                        string[] part = parti[i].Split(' ');

                        for (int j = 0; j < cauta1.Length; j++)
                        {
                            for (int z = 0; z < part.Length; z++)
                            {
                                if (cauta1[j].Length > 3 && part[z].Length > 3)
                                {
                                    if (calculate(part[z].Trim(), cauta1[j].Trim(), 0.65))
                                    {
                                        catePartialMatch++;
                                        if (!delMatches.Contains(parti[i]))
                                        {
                                            delMatches = delMatches + ", " + parti[i];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                catePartialMatchuri = catePartialMatch;
                // Every append begins with ", ", so the leading separator is cut off here.
                if (delMatches.StartsWith(", ")) delMatches = delMatches.Substring(2);
                return delMatches;
            }
            catch (Exception ex)
            { Win.wn.log(ex.ToString(), "", Win.LogType.Information); }
            catePartialMatchuri = 0;
            return "";
        }

        public string removeLinks(string text)
        {
            string newText = text;
            try
            {
                string pat = @"(?i)\b((?:[a-z][\w-]+:(?:\/{1,3}|[a-z0-9%])|www\d{0,3}[.]|[a-z0-9.\-]+[.][a-z]{2,4}\/)(?:[^\s()<>]+|\(([^\s()<>]+|(\([^\s()<>]+\)))*\))+(?:\(([^\s()<>]+|(\([^\s()<>]+\)))*\)|[^\s`!()\[\]{};:'"".,<>?«»“”‘’]))";
                newText = Regex.Replace(text, pat, "");
                // Each line becomes its own sentence for phraseExtractor.
                newText = newText.Replace("\n", ".");
            }
            catch (Exception)
            { }
            return newText;
        }

        /// <summary>
        /// Returns the last sentence of phrase that contains keyword as a substring, with both
        /// lowercased; if no sentence contains it, the lowercased keyword is returned. Sentences
        /// after the first keep their leading space.
        /// </summary>
        public string phraseExtractor(string keyword, string phrase)
        {
            keyword = keyword.ToLower();
            phrase = phrase.ToLower();
            if (phrase.EndsWith(".") || phrase.EndsWith("!") || phrase.EndsWith("?"))
            {
            }
            else
            {
                // The sentence regex only matches text ending in '.', '!' or '?', so without this
                // a final unterminated sentence would be missed.
                phrase += ".";
            }
            string s = keyword;
            MatchCollection matchedLines = Regex.Matches(phrase, "[^\\.!\\?]+[\\.!\\?]+");
            foreach (Match m in matchedLines)
            {
                if (m.Value.Contains(keyword))
                {
                    s = m.Value;
                }
            }
            return s;
        }
        /// <summary>
        /// Splits on the delimiter list and drops empty pieces. Digits are not delimiters, so
        /// numbers stay as words. With howManyWords above 1 it returns n-grams instead of words. It
        /// then trims apostrophes from the ends of each item. On any exception it shows a message
        /// box and returns null.
        /// </summary>
        public static string[] melratorSplit(string text, int howManyWords = 1)
        {
            try
            {
                string[] wordsArray = text.Split(delimiters_keep_digits, StringSplitOptions.RemoveEmptyEntries);

                var words = new List<string>();

                if (howManyWords == 1)
                    words = wordsArray.ToList();
                else
                {
                    // Pass j starts at word j, so a gram starting at index i appears once for each
                    // pass up to i. Grams near the end come out short because out-of-range words
                    // are skipped. Example with n = 2 and words a, b, c: "a b", "b c", "c", "b c",
                    // "c".
                    for (int j = 0; j < howManyWords; j++)
                        for (int i = j; i < wordsArray.Length; i++)
                        {
                            string frs = "";
                            for (int tt = 0; tt < howManyWords; tt++)
                            {
                                try
                                { frs = frs + " " + wordsArray[i + tt]; }
                                catch (Exception)
                                {
                                }
                            }
                            words.Add(frs.Trim());
                        }
                }
                string[] textWords = words.ToArray();
                for (int i = 0; i < textWords.Length; i++)
                {
                    string word = textWords[i];
                    if (word.Length > 1)
                    {


                        // A word wrapped in quotes loses both, and a lone leading or trailing
                        // apostrophe is removed. Inner apostrophes, as in "don't", stay, and a
                        // single "'" is left as it is.
                        if (word.StartsWith("'") && word.EndsWith("'"))
                            textWords[i] = word.Substring(1, word.Length - 2);
                     else if (word.StartsWith("'"))
                            textWords[i] = word.Substring(1);
                    else if (word.EndsWith("'"))
                            textWords[i] = word.Substring(0, word.Length - 1);
                    }



                }



                return textWords;
            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }

            return null;
        }

        /// <summary>
        /// Keys are compared with the default ordinal comparer, so the count is case-sensitive.
        /// </summary>
        private Dictionary<string, int> ToStrIntDict(string[] words)
        {
            // Maps a string to an int
            var strIntMap = new Dictionary<string, int>();


            foreach (var word in words)
            {
                if (strIntMap.ContainsKey(word))
                {
                    strIntMap[word]++;
                }
                else
                {
                    strIntMap.Add(word, 1);
                }
            }


            return strIntMap;
        }
        /// <summary>
        /// Keys and values are copied in matching enumeration order, which keeps them paired, and
        /// Array.Sort(values, keys) then orders both by count. The sort is not stable, so words
        /// with equal counts come out in no fixed order.
        /// </summary>
        private Dictionary<string, int> ListWordsByFreq(Dictionary<string, int> strIntDict, SortOrder sortOrder)
        {
            var keys = new string[strIntDict.Keys.Count];
            strIntDict.Keys.CopyTo(keys, 0);
            var values = new int[strIntDict.Values.Count];
            strIntDict.Values.CopyTo(values, 0);
            Array.Sort(values, keys);


            if (sortOrder == SortOrder.Descending)
            {
                Array.Reverse(values);
                Array.Reverse(keys);
            }


            var dict = new Dictionary<string, int>();


            for (int i = 0; i < values.Length; i++)
            {
                dict.Add(keys[i], values[i]);
            }


            return dict;
        }
        /// <summary>
        /// Returns one melratorKeyword per distinct word or n-gram, most frequent first. occurance
        /// and percent are divided by frazeDeCateCuvinte to offset the repeats that melratorSplit
        /// builds into n-gram lists.
        /// </summary>
        public List<melratorKeyword> mostUsedWords(string text, int frazeDeCateCuvinte = 1)
        {
            List<melratorKeyword> intors = new List<melratorKeyword>();
            var words = melratorSplit(text, frazeDeCateCuvinte);
            if (words.Length > 0)
            {
                var wordsCount = ToStrIntDict(words);
                wordsCount = ListWordsByFreq(wordsCount, SortOrder.Descending);
                foreach (var kvp in wordsCount)
                {
                    var word = kvp.Key;
                    double freq = kvp.Value;
                    double total = words.Length;
                    melratorKeyword key = new melratorKeyword(word);
                    // Example for n = 2 with words a, b, c: "b c" occurs 2 times in 5 grams,
                    // giving occurance 2 / 2 = 1 and percent 2 / 2 * 100 / 2.5 = 40. "a b" occurs
                    // once, and the integer division gives it occurance 0 and percent 20.
                    key.occurance = (int)freq / frazeDeCateCuvinte;

                    key.percent = freq / frazeDeCateCuvinte * 100d / (total / frazeDeCateCuvinte);
                    intors.Add(key);
                }
            }
            return intors;
        }


        /// <summary>
        /// Returns on the first entry that is exactly equal.
        /// </summary>
        private bool isPrepozitie(string word)
        {
            foreach (string pre in prepozitii)
            {
                if (pre == word) return true;
            }


            return false;
        }
        /// <summary>
        /// Removes the first suffix from sufixe, in list order, that word ends with; since EndsWith
        /// matched, LastIndexOf finds that ending. Returns an empty string when no suffix matches.
        /// Example: "running" fails "s", "en" and "ed", then loses "ing" to give "runn".
        /// </summary>
        private string deSufixare(string word)
        {
            string word1 = "";
            foreach (string sub in sufixe)
            {
                if (word.EndsWith(sub))
                {
                    word1 = word.Substring(0, word.LastIndexOf(sub));
                    break;
                }
            }
            return word1;
        }
        /// <summary>
        /// Rewrites phrase for comparison with phraseToCompare. Prepositions are blanked and left
        /// out. Each other word is paired with its best-scoring word in phraseToCompare; when that
        /// score exceeds 0.4, the de-suffixed form replaces the word only if it scores higher
        /// against that same word. The kept words are rejoined with single spaces.
        /// </summary>
        private string pregatireFraze(string phrase, string phraseToCompare)
        {
            phrase = phrase.Trim();
            string phraseN = "";
            string[] part = melratorSplit(phrase);
            string[] partC = melratorSplit(phraseToCompare);
            for (int i = 0; i < part.Length; i++)
            {
                foreach (string prep in prepozitii)
                {
                    if (part[i] == prep)
                    {
                        part[i] = "";
                    }
                }
            }
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i] != "")
                {
                    // The best score starts at 0, so a word that scores no higher than 0.4 against
                    // every compared word skips the suffix check and stays as it is.
                    double maxScorPart = 0; string bestPart = "";
                    for (int j = 0; j < partC.Length; j++)
                    {
                        var b = new WordsMatching.MatchsMaker(part[i], partC[j], true);
                        if (b.Score > maxScorPart)
                        {
                            maxScorPart = b.Score;
                            bestPart = partC[j];
                        }
                    }

                    if (maxScorPart > 0.4)
                    {
                        var p1 = deSufixare(part[i]);
                        var b1 = new WordsMatching.MatchsMaker(p1, bestPart, true);
                        if (b1.Score > maxScorPart)
                        {
                            part[i] = p1;
                        }
                    }
                    phraseN = phraseN + " " + part[i];
                }


            }
            phraseN = phraseN.Trim();
            return phraseN;
        }
    }
}
