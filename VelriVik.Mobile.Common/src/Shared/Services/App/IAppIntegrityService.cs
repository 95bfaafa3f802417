/*
 * Declares a check of the app against a list of signature strings.
 */
using System.Collections.Generic;

namespace VelriVik.Mobile.Common.Shared.Services.App
{
    public interface IAppIntegrityService
    {
        bool IsValid(IList<string> signatures);
    }
}
