/*
 * Describes an advertisement window on a display by duration and price; Create fills only those
 * two, leaving PricePerImpact and ImpactByPrint at zero.
 */
using RalneLin.Models.Ads;

namespace RalneLin.Models.Displays
{
    public class AdvertisementWindowViewModel
    {
        public AdvertisementDuration Duration { get; set; }

        /// <summary>
        /// Computed on every read from Duration via ToSeconds, so it cannot fall out of step with
        /// Duration.
        /// </summary>
        public int TotalSecondsDuration => this.Duration.ToSeconds();

        public decimal Price { get; set; }

        public decimal PricePerImpact { get; set; }
        
        public double ImpactByPrint { get; set; }

        public static AdvertisementWindowViewModel Create(AdvertisementDuration duration, decimal price)
        {
            return new AdvertisementWindowViewModel { Duration = duration, Price = price };
        }
    }
}
