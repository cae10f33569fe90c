using System;
using Wellavio.Lib.Utils;

namespace Wellavio.Example
{
    /// <summary>
    /// Prints the settings that GetFromConfig reads: the keys named on the command line, the
    /// favourites and the lines of links.txt
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var config = GetFromConfig.Instance;
            Console.WriteLine($"ConfigPath: {config.ConfigPath}");
            foreach (var key in args)
                Console.WriteLine($"{key} = {config.GetValue(key)}");
            foreach (var favorite in config.GetFavorites())
                Console.WriteLine($"Favorite: {favorite.Item1}, {favorite.Item2}, {favorite.Item3}");

            var links = GetFromConfig.GetLinkList("links.txt");
            if (links == null)
            {
                Console.WriteLine("No links.txt in the config folder");
                return;
            }
            foreach (var link in links)
                Console.WriteLine($"Link: {link}");
        }
    }
}
