// Stand-in for the WordsMatching library (not served by any package registry): scores how alike
// two words or phrases are, from 0 to 1, by pairing their words best first, each pair scored by
// normalized edit distance from F23.StringSimilarity.
using System;
using System.Collections.Generic;
using System.Linq;
using F23.StringSimilarity;

namespace WordsMatching
{
    public class MatchsMaker
    {
        private static readonly NormalizedLevenshtein levenshtein = new NormalizedLevenshtein();

        public double Score { get; private set; }

        public MatchsMaker(string left, string right, bool ignoreCase)
        {
            if (ignoreCase)
            {
                left = (left ?? "").ToLowerInvariant();
                right = (right ?? "").ToLowerInvariant();
            }
            string[] a = Words(left);
            string[] b = Words(right);
            if (a.Length == 0 || b.Length == 0)
                return;

            // Every word pair with its similarity, best first; each word is paired at most once,
            // and the words left unpaired count as 0.
            var pairs = from i in Enumerable.Range(0, a.Length)
                        from j in Enumerable.Range(0, b.Length)
                        orderby levenshtein.Similarity(a[i], b[j]) descending
                        select new { i, j, score = levenshtein.Similarity(a[i], b[j]) };
            var usedA = new HashSet<int>();
            var usedB = new HashSet<int>();
            double total = 0;
            foreach (var p in pairs)
            {
                if (usedA.Contains(p.i) || usedB.Contains(p.j))
                    continue;
                usedA.Add(p.i);
                usedB.Add(p.j);
                total += p.score;
            }
            Score = total / Math.Max(a.Length, b.Length);
        }

        private static string[] Words(string text)
        {
            return (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
