namespace Dalmedor.Data
{
    /// <summary>
    /// A team's remark on a vacancy that is not filled.
    /// </summary>
    public class EmptyVacancyRemarkDto
    {
        public string TeamName { get; set; }

        public string Remark { get; set; }
    }
}
