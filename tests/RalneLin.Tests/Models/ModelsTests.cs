/*
 * Checks that model properties and enum display names read their text from resources. Also checks
 * that the ad-duration helpers convert between enum codes, seconds and TimeSpan.
 */
using System;
using RalneLin.Common;
using RalneLin.Models.Admin.Finances;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using RalneLin.Models.Finances;
using Xunit;

namespace RalneLin.Tests.Models
{
    public class ModelsTests
    {
        [Fact]
        public void DisplayNamesComeFromTheResources()
        {
            // Once Message is set, Description comes from the resource for that message and
            // ignores the stored text; without Message, the stored text is returned.
            Assert.Equal("Screen revenue", new TransactionModel { Message = TransactionMessages.ScreenRevenue, Description = "free" }.Description);
            Assert.Equal("free", new TransactionModel { Description = "free" }.Description);
            Assert.Equal("Money added", new MetaTransactionModel { MetaTransactionMessage = MetaTransactionMessage.MoneyAdded }.Message);
            Assert.Equal("The bank rejected the payment", new MetaTransactionModel { MetaTransactionMessage = MetaTransactionMessage.BankRejectPayment }.Message);
            Assert.Equal("Child abuse", new PaymentRequest { AccusationType = AccusationType.ChildAbuse }.Accusation);

            // The resources behind the kept Designer.cs classes.
            Assert.Equal("1,000 ~ 5,000", AverageAudienceDisplay.OneToFiveK.GetDisplayName());
            // The resource class can also be read directly through a static member, not only
            // through a Display attribute.
            Assert.Equal("Display type", RalneLin.Models.Globalization.Displays.FormDisplayModel.DisplayType);

            // Without a Display attribute the member's name is shown.
            Assert.Equal("Complaints", InboxType.Complaints.GetDisplayName());
        }

        [Theory]
        [InlineData(AdvertisementDuration.FifteenSeconds, 15)]
        [InlineData(AdvertisementDuration.ThirtySeconds, 30)]
        [InlineData(AdvertisementDuration.TenSeconds, 10)]
        public void DurationHelpersConvertCodesToSeconds(AdvertisementDuration duration, short seconds)
        {
            // ToSeconds gives the count as a short, and GetTimeSpan gives the same count as a
            // TimeSpan.
            Assert.Equal(seconds, duration.ToSeconds());
            Assert.Equal(TimeSpan.FromSeconds(seconds), duration.GetTimeSpan());
        }

        [Fact]
        public void DurationFromSecondsMapsTheNamedDurations()
        {
            Assert.Equal(AdvertisementDuration.FifteenSeconds, AdvertisementDurationHelpers.FromSeconds(15));
            Assert.Equal(AdvertisementDuration.TenSeconds, AdvertisementDurationHelpers.FromSeconds(10));
            Assert.Equal(AdvertisementDuration.ThirtySeconds, AdvertisementDurationHelpers.FromSeconds(30));
            // 20 has no named member, yet FromSeconds still gives a value that converts back to 20
            // seconds.
            Assert.Equal((short)20, AdvertisementDurationHelpers.FromSeconds(20).ToSeconds());
        }
    }
}
