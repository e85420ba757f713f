/*
 * Wraps a single text status value with no logic of its own.
 */
namespace ObbeNix
{
    public class Status
    {
        public string status { get; set; }
    }
}
