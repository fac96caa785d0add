// Stands in for the game's server: its hand evaluator, reduced to hand categories (the best five
// of the cards there are; Omaha takes exactly two hole cards and three board cards).
using System.Collections.Generic;
using System.Linq;

namespace PokerServer
{
    /// <summary>A hand's category and the cards that make it.</summary>
    internal class HandResult
    {
        public int Category;
        public List<string> BestCards = new List<string>();

        public string Name
        {
            get { return HandEvaluator.Names[Category]; }
        }
    }

    /// <summary>Finds the best hand category of hole cards and board.</summary>
    internal static class HandEvaluator
    {
        #region Fields

        /// <summary>Category names, low to high, as the client reads them.</summary>
        public static readonly string[] Names =
        {
            "High Card", "Pair", "Two Pair", "Three of a Kind", "Straight", "Flush", "Full House",
            "Four of a Kind", "Straight Flush", "Royal Flush"
        };

        private const string Ranks = "23456789TJQKA";

        #endregion

        #region Methods

        /// <summary>
        /// The best category over every allowed choice of five cards (fewer when fewer are out); the
        /// first choice wins among equal categories.
        /// </summary>
        public static HandResult Evaluate(List<string> hole, List<string> board, bool omaha)
        {
            List<List<string>> choices = new List<List<string>>();

            if (!omaha)
            {
                List<string> all = hole.Concat(board).ToList();
                if (all.Count > 5)
                {
                    choices.AddRange(Combinations(all, 5));
                }
                else
                {
                    choices.Add(all);
                }
            }
            else
            {
                foreach (List<string> two in Combinations(hole, 2))
                {
                    if (board.Count >= 3)
                    {
                        foreach (List<string> three in Combinations(board, 3))
                        {
                            choices.Add(two.Concat(three).ToList());
                        }
                    }
                    else
                    {
                        choices.Add(two.Concat(board).ToList());
                    }
                }
            }

            HandResult best = new HandResult();
            bool found = false;

            foreach (List<string> cards in choices)
            {
                int category = Category(cards);
                if (!found || category > best.Category)
                {
                    best = new HandResult { Category = category, BestCards = cards };
                    found = true;
                }
            }

            return best;
        }

        private static int Category(List<string> cards)
        {
            List<int> ranks = cards.Select(c => Ranks.IndexOf(c[0])).ToList();
            List<int> counts = ranks.GroupBy(r => r).Select(g => g.Count()).OrderByDescending(n => n).ToList();
            counts.Add(0);

            bool flush = cards.Count == 5 && cards.All(c => c[1] == cards[0][1]);
            bool straight = cards.Count == 5 && IsStraight(ranks);

            if (straight && flush)
            {
                // T J Q K A is royal; A 2 3 4 5 holds an ace but no king.
                return ranks.Contains(12) && ranks.Contains(11) ? 9 : 8;
            }

            if (counts[0] == 4)
            {
                return 7;
            }

            if (counts[0] == 3 && counts[1] >= 2)
            {
                return 6;
            }

            if (flush)
            {
                return 5;
            }

            if (straight)
            {
                return 4;
            }

            if (counts[0] == 3)
            {
                return 3;
            }

            if (counts[0] == 2 && counts[1] == 2)
            {
                return 2;
            }

            return counts[0] == 2 ? 1 : 0;
        }

        private static bool IsStraight(List<int> ranks)
        {
            List<int> distinct = ranks.Distinct().OrderBy(r => r).ToList();
            if (distinct.Count != 5)
            {
                return false;
            }

            if (distinct[4] - distinct[0] == 4)
            {
                return true;
            }

            // A 2 3 4 5
            return distinct.SequenceEqual(new[] { 0, 1, 2, 3, 12 });
        }

        private static IEnumerable<List<string>> Combinations(List<string> cards, int size)
        {
            if (size == 0)
            {
                yield return new List<string>();
                yield break;
            }

            for (int i = 0; i <= cards.Count - size; i++)
            {
                foreach (List<string> rest in Combinations(cards.Skip(i + 1).ToList(), size - 1))
                {
                    rest.Insert(0, cards[i]);
                    yield return rest;
                }
            }
        }

        #endregion
    }
}
