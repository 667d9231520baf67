// Stand-in for the game's backend: the index of its data folder (data/catalog.json).
using System;
using System.IO;
using System.Text.Json;

namespace ColoringServer
{
    /// <summary>
    /// What the server knows: categories, sketches with their files (paths relative to the data
    /// folder) and ads. Field names follow the JSON.
    /// </summary>
    public class Catalog
    {
        public CategoryEntry[] categories;
        public SketchEntry[] sketches;
        public AdEntry[] ads;

        public static Catalog Load(string dataDir)
        {
            string text = File.ReadAllText(Path.Combine(dataDir, "catalog.json"));
            return JsonSerializer.Deserialize<Catalog>(text, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>
    /// A category as the game receives it; a filter category is requested by its code (a query
    /// string) instead of its id.
    /// </summary>
    public class CategoryEntry
    {
        public int id;
        public string title;
        public bool premium;
        public bool filter;
        public string code;
    }

    /// <summary>
    /// A sketch: its category, ISO creation time, starting view count and its three files.
    /// </summary>
    public class SketchEntry
    {
        public int id;
        public int category_id;
        public bool premium;
        public DateTimeOffset created_at;
        public int views;
        public string texture;
        public string preview;
        public string map;
    }

    /// <summary>
    /// An ad: its image file and the address the game opens on a tap.
    /// </summary>
    public class AdEntry
    {
        public int id;
        public string file;
        public string url;
    }
}
