/*
 * Carries an AuthorisationTokenFailureReason. When no message is given, the reason's enum name
 * from ToString becomes the exception message.
 */
using System;
using VelriVik.Common.Attributes;

namespace VelriVik.Mobile.Auth.Common.Shared.Services.Authentication.Exceptions
{
	[Preserve(AllMembers = true)]
	public class AuthorisationTokenException : Exception
	{
		public AuthorisationTokenException(AuthorisationTokenFailureReason failureReason, string message = null) : base(message ?? failureReason.ToString())
		{
			FailureReason = failureReason;
		}

		public AuthorisationTokenFailureReason FailureReason { get; }
	}
}
