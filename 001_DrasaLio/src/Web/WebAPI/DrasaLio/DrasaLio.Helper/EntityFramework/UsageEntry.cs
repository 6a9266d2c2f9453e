using System.ComponentModel.DataAnnotations;

namespace DrasaLio.EFData
{
    /// <summary>
    /// One use of a part of the program by a user, kept when usage tracking is enabled.
    /// </summary>
    public class UsageEntry
    {
        [Key]
        public int Id { get; set; }
    }
}
