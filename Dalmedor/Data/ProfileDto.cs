namespace Dalmedor.Data
{
    /// <summary>
    /// The signed-in employee's profile.
    /// </summary>
    public class ProfileDto
    {
        public string FullName { get; set; }
    }
}
