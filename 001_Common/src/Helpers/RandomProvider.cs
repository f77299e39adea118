using System;

namespace Common.Helpers
{
    /// <summary>A source of random whole numbers; a seed makes its sequence repeatable.</summary>
    public class RandomProvider
    {
        private Random random;

        public RandomProvider()
        {
            random = new Random();
        }

        public RandomProvider(int seed)
        {
            random = new Random(seed);
        }

        /// <returns>A number from <paramref name="min"/> up to but not including <paramref name="max"/>.</returns>
        public int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
