/*
 * Checks four shared mobile building blocks one at a time: rule-based field validation, building
 * and initializing a page from its view model, cache expiry, and how the REST base class reports a
 * thrown exception. The sample form, service, view model and view at the end are the smallest
 * concrete types those tests need to drive.
 */
using System;
using System.Threading.Tasks;
using DryIoc;
using VelriVik.Mobile.Common.Shared.Infrastructure.Caching;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.REST;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules;
using Xamarin.Essentials;
using Xunit;

namespace ProjectHermes.Tests.MobileCommon
{
    public class MobileCommonTests
    {
        [Fact]
        public void ValidationHelper_ChecksEveryFieldAgainstItsRules()
        {
            var form = new SampleForm();
            form.Email.Value = "parent@example.com";
            // 8 lies inside FeedsPerDay's bounds of more than 0 and at most 12, and the address is
            // accepted, so the whole form passes.
            form.FeedsPerDay.Value = 8;
            Assert.True(ValidationHelper.IsValid(form));

            form.Email.Value = "parent@example";
            // 0 fails only the greater-than-0 rule, so each field lists just the message of the
            // rule it broke.
            form.FeedsPerDay.Value = 0;
            Assert.False(ValidationHelper.IsValid(form));
            Assert.Equal(new[] { "Invalid email address" }, form.Email.Errors);
            Assert.Equal(new[] { "Must be greater than 0" }, form.FeedsPerDay.Errors);

            // 13 now passes the greater-than-0 rule and fails only the at-most-12 one; a single
            // entry is expected, so the earlier message must be gone.
            form.FeedsPerDay.Value = 13;
            Assert.False(form.FeedsPerDay.Validate());
            Assert.Equal(new[] { "Must be less than or equal to 12" }, form.FeedsPerDay.Errors);
        }

        [Fact]
        public void ViewFactory_BuildsTheViewNamedAfterTheViewModelAndInitializesIt()
        {
            var container = new Container();
            // The navigation service is null because this test only builds and binds a page and
            // never navigates.
            container.RegisterDelegate(_ => new SampleViewModel(null));

            // The factory is expected to pick SampleView for SampleViewModel, resolve the view
            // model from the container and hand it "child-1" and the modal flag.
            var page = new ViewFactory(container).CreateAndBindPageFor<SampleViewModel>("child-1", isModal: true);

            var viewModel = Assert.IsType<SampleViewModel>(Assert.IsType<SampleView>(page).BindingContext);
            Assert.Equal("child-1", viewModel.Data);
            Assert.True(viewModel.IsModal);
        }

        [Fact]
        public async Task CacheProvider_ReplacesExpiredEntries()
        {
            var cache = new CacheProvider();
            // A new Guid key keeps this test away from any entry stored under a fixed name.
            var key = Guid.NewGuid().ToString();

            // A negative lifetime makes the entry already expired when it is stored.
            cache.Add(key, "stale", TimeSpan.FromMinutes(-1));
            Assert.Equal("fresh", await cache.GetOrAdd(key, () => Task.FromResult("fresh"), TimeSpan.FromHours(1)));
            // The fresh entry now lives for an hour, so this factory's "other" is never used.
            Assert.Equal("fresh", await cache.GetOrAdd(key, () => Task.FromResult("other"), TimeSpan.FromHours(1)));

            cache.Add(key, "stale", TimeSpan.FromMinutes(-1));
            // Expired entries must be removed from the cache, not only skipped on read.
            cache.EmptyExpired();
            Assert.False(cache.Exists(key));
        }

        [Fact]
        public async Task BaseRestService_TurnsAnExceptionIntoAFailedResponse()
        {
            // Run exposes the protected Call; the lambda throws when invoked, before any task
            // exists.
            var response = await new SampleRestService().Run(() => throw new InvalidOperationException("server gone"));

            Assert.False(response.IsSuccess);
            Assert.Null(response.Response);
            Assert.Null(response.HttpCode);
            // Without a network the call is never made and the user is told so instead.
            var expected = Connectivity.NetworkAccess == NetworkAccess.Internet ? "Something went wrong. Please try again." : "No internet connection";
            Assert.Equal(expected, response.Message);
        }

        private class SampleForm
        {
            public ValidatableObject<string> Email { get; } = new ValidatableObject<string> { Validations = { new EmailRule() } };

            public ValidatableObject<int> FeedsPerDay { get; } = new ValidatableObject<int>
            {
                Validations = { new IsGreaterThan<int>(0), new IsLessThanOrEqualTo<int>(12) }
            };
        }

        private class SampleRestService : BaseRestService<object>
        {
            public SampleRestService() : base(new object())
            {
            }

            public Task<ApiResponse<string>> Run(Func<Task<string>> execute) => Call(execute);
        }
    }

    public class SampleViewModel : BasePageViewModel
    {
        public SampleViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public object Data { get; private set; }

        public override void Initialize(object data) => Data = data;
    }

    public class SampleView : BasePageView
    {
    }
}
