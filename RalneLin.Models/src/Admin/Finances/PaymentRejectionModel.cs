/*
 * Carries one free-text description for a payment rejection.
 */
namespace RalneLin.Models.Admin.Finances
{
    public class PaymentRejectionModel
    {
        public string Description { get; set; }
    }
}
