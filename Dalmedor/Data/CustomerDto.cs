/*
 * Holds a customer's numeric id and its name.
 */
namespace Dalmedor.Data
{
    public class CustomerDto
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
