/*
 * Three image strings for a pack, at full, medium and thumbnail size.
 */
using Newtonsoft.Json;

namespace CydeTra.Models
{
    public class Images
    {
        public string Image { get; set; }
        public string Medium { get; set; }
        public string Thumbnail { get; set; }
    }
}
