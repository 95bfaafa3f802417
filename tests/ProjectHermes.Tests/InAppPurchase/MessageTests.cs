/*
 * Gives a push message base64-encoded JSON as its Data and checks the developer notification
 * decoded from it. The cases are a subscription notification's fields with the other notification
 * kinds absent, an empty notification for a JSON null, and a FormatException for text that is not
 * base64.
 */
using System;
using System.Text;
using VelriVik.Mobile.InAppPurchase.Common.Android.Notifications;
using VelriVik.Mobile.InAppPurchase.Common.Android.Notifications.Enums;
using Xunit;

namespace ProjectHermes.Tests.InAppPurchase
{
    public class MessageTests
    {
        /// <summary>
        /// UTF-8 bytes of the text, base64-encoded, which is the form the message's Data is decoded
        /// from.
        /// </summary>
        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void DeveloperNotification_IsDecodedFromBase64Data()
        {
            var message = new Message
            {
                Data = Base64("{\"version\":\"1.0\",\"packageName\":\"com.example.app\",\"eventTimeMillis\":\"1503349566168\"," +
                    "\"subscriptionNotification\":{\"version\":\"1.0\",\"notificationType\":4,\"purchaseToken\":\"token\",\"subscriptionId\":\"monthly\"}}")
            };

            var notification = message.DeveloperNotification;

            Assert.Equal("com.example.app", notification.PackageName);
            Assert.Equal("1503349566168", notification.EventTimeMillis);
            // The numeric notification type in the JSON has to come back as the enum member this
            // assertion names.
            Assert.Equal(SubscriptionNotificationType.Purchased, notification.SubscriptionNotification.NotificationType);
            Assert.Equal("token", notification.SubscriptionNotification.PurchaseToken);
            Assert.Null(notification.OneTimeProductNotification);
            Assert.Null(notification.TestNotification);
        }

        [Fact]
        public void DeveloperNotification_IsEmptyForNullAndThrowsForTextThatIsNotBase64()
        {
            // A JSON null decodes to a notification with an empty package name instead of a null
            // notification.
            Assert.Equal("", new Message { Data = Base64("null") }.DeveloperNotification.PackageName);
            // Decoding happens when the property is read, so the exception comes from the getter.
            Assert.Throws<FormatException>(() => new Message { Data = "not base64!" }.DeveloperNotification);
        }
    }
}
