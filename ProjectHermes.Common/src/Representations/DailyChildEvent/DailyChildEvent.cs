/*
 * Holds one child's log for one day as a single record, with a separate list for each kind of
 * event (diapers, feedings, bottles, breast feeds, heights, medicines, temperatures, weights,
 * sleeps, head circumferences and baths). Each kind has an Add, an Update and a Delete method
 * built the same way: look the event up by Id, check that its logged date falls on this record's
 * day, change the list or the event, then stamp the record's UpdatedBy and UpdatedDate. Deleting
 * only marks events deleted and leaves them in their lists. Delete marks every event and then the
 * record itself.
 */
using ProjectHermes.Common.ExtensionMethods;
using ProjectHermes.Common.Representations.DailyChildEvent.SubEvents;
using ProjectHermes.Common.Representations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriVik.Common.ExtensionMethods;
using VelriVik.Common.Providers;

namespace ProjectHermes.Common.Representations.DailyChildEvent
{
    /// <summary>
    /// Keeps every event for one child and one day in one object, so the day's events are changed
    /// through this object and its audit fields track the latest change to any of them.
    /// </summary>
    public class DailyChildEvent : BaseRepresentation
    {
        /// <summary>
        /// An instance made by the parameterless constructor gets a fresh GUID string here, which
        /// the other constructors and any setter then replace.
        /// </summary>
        public string ChildId { get; set; } = GuidMaker.NewGuid.ToString();

        #region Events

        /// <summary>
        /// Every list starts empty, so the Add and lookup methods work on a new instance. The full
        /// constructor replaces these with the caller's lists.
        /// </summary>
        public IList<DiaperEvent> Diapers { get; set; } = new List<DiaperEvent>();

        public IList<FeedingEvent> Feedings { get; set; } = new List<FeedingEvent>();

        public IList<BottleEvent> Bottles { get; set; } = new List<BottleEvent>();

        public IList<BreastFeedEvent> BreastFeedings { get; set; } = new List<BreastFeedEvent>();

        public IList<HeightEvent> Heights { get; set; } = new List<HeightEvent>();

        public IList<MedicineEvent> Medicines { get; set; } = new List<MedicineEvent>();

        public IList<TemperatureEvent> Temperatures { get; set; } = new List<TemperatureEvent>();

        public IList<WeightEvent> Weights { get; set; } = new List<WeightEvent>();

        public IList<SleepEvent> Sleeps { get; set; } = new List<SleepEvent>();

        public IList<HeadCircumferenceEvent> HeadCircumferences { get; set; } = new List<HeadCircumferenceEvent>();

        public IList<BathEvent> Baths { get; set; } = new List<BathEvent>();

        #endregion

        /// <summary>
        /// SystemTime.UtcNow is read as a DateTimeOffset whose LocalDateTime is taken, so this
        /// default is the current calendar day in the machine's local time zone, at midnight.
        /// </summary>
        public DateTime LoggedDate { get; set; } = SystemTime.UtcNow.LocalDateTime.Date;


        /// <summary>
        /// Leaves every property at its initializer and passes nothing to the base constructor.
        /// </summary>
        public DailyChildEvent()
        {
        }

        /// <summary>
        /// The string passed to the base combines the child id and the formatted date. Two records
        /// for the same child and day therefore get the same string, and records for other days or
        /// children get different ones.
        /// </summary>
        public DailyChildEvent(string childId, DateTime loggedDate, string createdBy) : base($"{childId}_{loggedDate.ToRowKeyFormat()}", createdBy)
        {
            this.ChildId = childId;
            // Every date check in this class compares against LoggedDate.Date, so the normalized
            // day set here decides which events can be added or updated.
            this.LoggedDate = loggedDate.StartOfDay(DateTimeKind.Utc);
        }

        /// <summary>
        /// Rebuilds a stored record with its events and audit values. Each list argument is stored
        /// by reference, so later Add calls change the caller's list as well.
        /// </summary>
        public DailyChildEvent(string childId, IList<DiaperEvent> diapers, IList<FeedingEvent> feedings, IList<BottleEvent> bottles, IList<BreastFeedEvent> breastFeedings, IList<HeightEvent> heights, IList<MedicineEvent> medicines, IList<TemperatureEvent> temperatures, IList<WeightEvent> weights, IList<SleepEvent> sleeps, IList<HeadCircumferenceEvent> headCircumferences, IList<BathEvent> baths, DateTime loggedDate, string createdBy, DateTimeOffset creationDate, DateTimeOffset updatedDate, string updatedBy, RepresentationState state) : base($"{childId}_{loggedDate.ToRowKeyFormat()}", createdBy, creationDate, updatedDate, updatedBy, state)
        {
            this.ChildId = childId;
            // A null list passed here replaces the default empty list, and the lookups and Delete
            // then throw on it, because FirstOrDefault and ToList reject a null source.
            this.Diapers = diapers;
            this.Feedings = feedings;
            this.Bottles = bottles;
            this.BreastFeedings = breastFeedings;
            this.Heights = heights;
            this.Medicines = medicines;
            this.Temperatures = temperatures;
            this.Weights = weights;
            this.Sleeps = sleeps;
            this.HeadCircumferences = headCircumferences;
            this.Baths = baths;
            this.LoggedDate = loggedDate.StartOfDay(DateTimeKind.Utc);
        }

        /// <summary>
        /// Soft-deletes the whole day: every event in every list and then the record itself are
        /// marked deleted under the given user name. Nothing is removed from any list.
        /// </summary>
        public void Delete(string userName)
        {
            // IList<T> has no ForEach, so ToList makes a List<T> of the same event references;
            // MarkDeleted therefore acts on the stored events, not on copies.
            this.Diapers.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Feedings.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Bottles.ToList().ForEach(x => x.MarkDeleted(userName));
            this.BreastFeedings.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Heights.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Medicines.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Temperatures.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Weights.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Sleeps.ToList().ForEach(x => x.MarkDeleted(userName));
            this.HeadCircumferences.ToList().ForEach(x => x.MarkDeleted(userName));
            this.Baths.ToList().ForEach(x => x.MarkDeleted(userName));

            // The record is marked last, after all of its events; an exception thrown part way
            // leaves the events marked so far marked and the record itself unmarked.
            this.MarkDeleted(userName);
        }

        #region Diaper Events
        /// <summary>
        /// Both checks run before anything changes, so a rejected event leaves the list and the
        /// audit fields as they were.
        /// </summary>
        public void AddDiaper(DiaperEvent diaperEvent)
        {
            // The lookup doesn't skip events already marked deleted, so an Id that belongs to a
            // deleted diaper still counts as existing and is rejected here.
            var existDiaper = this.Diapers.FirstOrDefault(x => x.Id == diaperEvent.Id);
            if (existDiaper != null)
            {
                throw new Exception("The Diaper already exist. Please use UpdateDiaper instead");
            }

            // DateTimeOffset.Date takes the calendar date in the event's own offset, not in UTC.
            // An event logged at 00:30 +02:00 is 22:30 UTC on the day before, yet it matches the
            // record of the later, local day.
            if (diaperEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The DiaperEvent LoggedDate of {diaperEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event object is stored itself, so later changes made through UpdateDiaper or
            // DeleteDiaper act on the caller's instance too.
            this.Diapers.Add(diaperEvent);
            // After an add, the record's UpdatedBy takes the creator of the event, since there is
            // no separate user name argument.
            this.ChangeUpdatedBy(diaperEvent.CreatedBy);
            // UpdatedDate is set from the same clock that sets LoggedDate's default, so tests that
            // fix SystemTime control both.
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Changes a stored diaper in place. A missing Id throws instead of adding, which keeps Add
        /// and Update strictly separate.
        /// </summary>
        public void UpdateDiaper(string id, DiaperState diaperState, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existingDiaper = this.Diapers.FirstOrDefault(x => x.Id == id);
            if (existingDiaper == null)
            {
                throw new Exception("The Diaper doesn't exist. Please use AddDiaper instead");
            }

            // The new logged date must still fall on this record's day, so this method cannot move
            // an event to another day: a loggedDate of 23:59 passes, while 00:01 on the next day
            // throws and changes nothing.
            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The DiaperEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event's Update takes notes before loggedDate, unlike this method's own parameter
            // order, so arguments must be reordered by hand when this signature changes.
            existingDiaper.Update(diaperState, notes, loggedDate, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Deletion looks the event up by Id only and makes no date check, since a stored event
        /// already passed that check when it was added or updated.
        /// </summary>
        public void DeleteDiaper(string id, string userName)
        {
            // Events already marked deleted are still found here, so a second delete with the same
            // Id reaches MarkDeleted again instead of throwing.
            var existingDiaper = this.Diapers.FirstOrDefault(x => x.Id == id);
            if (existingDiaper == null)
            {
                throw new Exception($"The DiaperEvent cant be found in the Diapers for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event stays in Diapers; only its deleted marker and the record's audit fields
            // change.
            existingDiaper.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion


        #region Feeding Events
        /// <summary>
        /// Follows the same order as AddDiaper: reject a duplicate Id, reject a date from another
        /// day, then add and stamp the audit fields.
        /// </summary>
        public void AddFeeding(FeedingEvent feedingEvent)
        {
            var existFeeding = this.Feedings.FirstOrDefault(x => x.Id == feedingEvent.Id);
            if (existFeeding != null)
            {
                throw new Exception("The Feeding already exist. Please use UpdateFeeding instead");
            }

            if (feedingEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The FeedingEvent LoggedDate of {feedingEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Feedings.Add(feedingEvent);
            this.ChangeUpdatedBy(feedingEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// The food, notes and images are handed to the stored event as given; this method
        /// validates only the Id and the day.
        /// </summary>
        public void UpdateFeeding(string id, DateTimeOffset loggedDate, string food, string notes, IList<string> images, string userName)
        {
            var existFeeding = this.Feedings.FirstOrDefault(x => x.Id == id);
            if (existFeeding == null)
            {
                throw new Exception("The Feeding doesn't exist. Please use AddFeeding instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The FeedingEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // Here loggedDate comes first in the event's Update, ahead of food and notes.
            existFeeding.Update(loggedDate, food, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Finds the feeding by Id, marks it deleted and stamps the record with the deleting user.
        /// </summary>
        public void DeleteFeeding(string id, string userName)
        {
            var existFeeding = this.Feedings.FirstOrDefault(x => x.Id == id);
            if (existFeeding == null)
            {
                throw new Exception($"The FeedingEvent cant be found in the Feedings for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existFeeding.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion


        #region Bottle Events
        /// <summary>
        /// A bottle with an Id already in Bottles throws even if that stored bottle has been
        /// deleted, so a fresh Id is needed to log it again.
        /// </summary>
        public void AddBottle(BottleEvent bottleEvent)
        {
            var existBottle = this.Bottles.FirstOrDefault(x => x.Id == bottleEvent.Id);
            if (existBottle != null)
            {
                throw new Exception("The Bottle already exist. Please use UpdateBottle instead");
            }

            if (bottleEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BottleEvent LoggedDate of {bottleEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Bottles.Add(bottleEvent);
            this.ChangeUpdatedBy(bottleEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// The amount and the milk type pass straight to the stored bottle; no range check on
        /// amountDrunk is made here, so zero or negative values reach the event unchanged.
        /// </summary>
        public void UpdateBottle(string id, DateTimeOffset loggedDate, double amountDrunk, MilkType milkType, string notes, IList<string> images, string userName)
        {
            var existingBottle = this.Bottles.FirstOrDefault(x => x.Id == id);
            if (existingBottle == null)
            {
                throw new Exception("The Bottle doesn't exist. Please use AddBottle instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BottleEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event receives loggedDate first, then the amount, the milk type, the notes, the
            // images and the user.
            existingBottle.Update(loggedDate, amountDrunk, milkType, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the bottle deleted after finding it by Id; the Bottles list keeps its count.
        /// </summary>
        public void DeleteBottle(string id, string userName)
        {
            var existingBottle = this.Bottles.FirstOrDefault(x => x.Id == id);
            if (existingBottle == null)
            {
                throw new Exception($"The BottleEvent cant be found in the Bottles for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existingBottle.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }
        #endregion


        #region BreastFeed Events

        /// <summary>
        /// Adds a breast feed under the same duplicate and same-day rules as the other event kinds.
        /// </summary>
        public void AddBreastFeed(BreastFeedEvent breastFeed)
        {
            var existBreastFeed = this.BreastFeedings.FirstOrDefault(x => x.Id == breastFeed.Id);
            if (existBreastFeed != null)
            {
                throw new Exception("The Breast Feed already exist. Please use UpdateBreastFeed instead");
            }

            if (breastFeed.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BottleEvent LoggedDate of {breastFeed.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.BreastFeedings.Add(breastFeed);
            this.ChangeUpdatedBy(breastFeed.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Sets the running side and its start time together with both finished durations, so one
        /// call can change the in-progress state and the totals at once.
        /// </summary>
        public void UpdateBreastFeed(string id, DateTimeOffset loggedDate, DateTimeOffset inProgressStartTime, Breast inProgressBreast, int leftBreastDuration, int rightBreastDuration, string notes, IList<string> images, string userName)
        {
            var existBreastFeed = this.BreastFeedings.FirstOrDefault(x => x.Id == id);
            if (existBreastFeed == null)
            {
                throw new Exception("The Breast Feed doesn't exist. Please use AddBreastFeed instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BreastFeedEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The durations are ints passed unchanged; this method doesn't check them against each
            // other or against the start time.
            existBreastFeed.Update(loggedDate, inProgressStartTime, inProgressBreast, leftBreastDuration, rightBreastDuration, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Only forwards to the event; unlike the public methods it neither looks the event up in
        /// BreastFeedings nor checks its day nor changes UpdatedBy and UpdatedDate.
        /// </summary>
        internal void StopBreastFeeding(BreastFeedEvent breastFeedEvent, string userName)
        {
            breastFeedEvent.StopBreastFeeding(userName) ;
        }

        /// <summary>
        /// Like StopBreastFeeding, this hands the side and user to the event and leaves the
        /// record's audit fields untouched.
        /// </summary>
        internal void StartBreastFeeding(BreastFeedEvent breastFeedEvent, Breast breast, string userName)
        {
            breastFeedEvent.StartBreastFeeding(breast, userName);
        }

        /// <summary>
        /// Before marking the feed deleted, its in-progress time and side are reset, so the deleted
        /// event keeps no running state.
        /// </summary>
        public void DeleteBreastFeed(string id, string userName)
        {
            var existBreastFeed = this.BreastFeedings.FirstOrDefault(x => x.Id == id);
            if (existBreastFeed == null)
            {
                throw new Exception($"The BreastFeedEvent cant be found in the BreastFeedings for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // DateTimeOffset.MinValue together with Breast.None are the values written here for
            // "no feed in progress".
            existBreastFeed.InProgressStartTime = DateTimeOffset.MinValue;
            existBreastFeed.InProgressBreast = Breast.None;

            existBreastFeed.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion


        #region Height Events
        /// <summary>
        /// Adds a height reading after the duplicate Id and same-day checks; a failed check throws
        /// before the list changes.
        /// </summary>
        public void AddHeight(HeightEvent heightEvent)
        {
            var existHeight = this.Heights.FirstOrDefault(x => x.Id == heightEvent.Id);
            if (existHeight != null)
            {
                throw new Exception("The Height already exist. Please use UpdateHeight instead");
            }

            if (heightEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The HeightEvent LoggedDate of {heightEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Heights.Add(heightEvent);
            this.ChangeUpdatedBy(heightEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Gives the stored event the new height, date, notes and images; the value itself isn't
        /// range-checked here.
        /// </summary>
        public void UpdateHeight(string id, double height, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existHeight = this.Heights.FirstOrDefault(x => x.Id == id);
            if (existHeight == null)
            {
                throw new Exception("The Height doesn't exist. Please use AddHeight instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The HeightEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event's Update takes the height first and loggedDate second, the same order as
            // this method's parameters.
            existHeight.Update(height, loggedDate, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the height deleted without removing it, so the reading stays in Heights.
        /// </summary>
        public void DeleteHeight(string id, string userName)
        {
            var existHeight = this.Heights.FirstOrDefault(x => x.Id == id);
            if (existHeight == null)
            {
                throw new Exception($"The HeightEvent cant be found in the Heights for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existHeight.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion


        #region Medicine Events
        /// <summary>
        /// Adds a medicine event under the shared rules: a new Id and a logged date on this
        /// record's day.
        /// </summary>
        public void AddMedicine(MedicineEvent medicineEvent)
        {
            var existMedicine = this.Medicines.FirstOrDefault(x => x.Id == medicineEvent.Id);
            if (existMedicine != null)
            {
                throw new Exception("The Medicine already exist. Please use UpdateMedicine instead");
            }

            if (medicineEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The MedicineEvent LoggedDate of {medicineEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Medicines.Add(medicineEvent);
            this.ChangeUpdatedBy(medicineEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Changes the medicine name, notes, images and date of an existing event, which must stay
        /// on this day.
        /// </summary>
        public void UpdateMedicine(string id, DateTimeOffset loggedDate, string medicine, string notes, IList<string> images, string userName)
        {
            var existMedicine = this.Medicines.FirstOrDefault(x => x.Id == id);
            if (existMedicine == null)
            {
                throw new Exception("The Medicine doesn't exist. Please use AddMedicine instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The MedicineEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existMedicine.Update(loggedDate, medicine, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Finds the medicine by Id, marks it deleted and records who deleted it.
        /// </summary>
        public void DeleteMedicine(string id, string userName)
        {
            var existMedicine = this.Medicines.FirstOrDefault(x => x.Id == id);
            if (existMedicine == null)
            {
                throw new Exception($"The MedicineEvent cant be found in the Medicines for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existMedicine.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion


        #region Temperature Events
        /// <summary>
        /// Adds a temperature reading; an event dated on the day before or after throws.
        /// </summary>
        public void AddTemperature(TemperatureEvent temperatureEvent)
        {
            var existTemperature = this.Temperatures.FirstOrDefault(x => x.Id == temperatureEvent.Id);
            if (existTemperature != null)
            {
                throw new Exception("The Temperature already exist. Please use UpdateTemperature instead");
            }

            if (temperatureEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The TemperatureEvent LoggedDate of {temperatureEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Temperatures.Add(temperatureEvent);
            this.ChangeUpdatedBy(temperatureEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Replaces the reading and its details on the stored event, keeping the same-day rule.
        /// </summary>
        public void UpdateTemperature(string id, double temperature, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existTemperature = this.Temperatures.FirstOrDefault(x => x.Id == id);
            if (existTemperature == null)
            {
                throw new Exception("The Temperature doesn't exist. Please use AddTemperature instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The TemperatureEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The temperature is passed first and the loggedDate second, the same order as this
            // method's own parameters.
            existTemperature.Update(temperature, loggedDate, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the temperature deleted after finding it by Id; the reading stays in the list.
        /// </summary>
        public void DeleteTemperature(string id, string userName)
        {
            var existTemperature = this.Temperatures.FirstOrDefault(x => x.Id == id);
            if (existTemperature == null)
            {
                throw new Exception($"The TemperatureEvent cant be found in the Temperatures for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existTemperature.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        #endregion
        

        #region Weight Events
        /// <summary>
        /// Adds a weight reading under the same duplicate Id and same-day rules.
        /// </summary>
        public void AddWeight(WeightEvent weightEvent)
        {
            var existWeight = this.Weights.FirstOrDefault(x => x.Id == weightEvent.Id);
            if (existWeight != null)
            {
                throw new Exception("The Weight already exist. Please use UpdateWeight instead");
            }

            if (weightEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The WeightEvent LoggedDate of {weightEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Weights.Add(weightEvent);
            this.ChangeUpdatedBy(weightEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Changes the weight and its details on the stored event. A zero or negative weight isn't
        /// rejected by this method.
        /// </summary>
        public void UpdateWeight(string id, double weight, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existWeight = this.Weights.FirstOrDefault(x => x.Id == id);
            if (existWeight == null)
            {
                throw new Exception("The Weight doesn't exist. Please use AddWeight instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The WeightEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The weight is passed first and the loggedDate second, the same order as this
            // method's own parameters.
            existWeight.Update(weight, loggedDate, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the weight deleted and stamps the record with the user who deleted it.
        /// </summary>
        public void DeleteWeight(string id, string userName)
        {
            var existWeight = this.Weights.FirstOrDefault(x => x.Id == id);
            if (existWeight == null)
            {
                throw new Exception($"The WeightEvent cant be found in the Weights for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existWeight.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }
        #endregion


        #region Sleep Events
        /// <summary>
        /// Adds a sleep under the shared rules; the date checked is the sleep's LoggedDate, not its
        /// StartTime.
        /// </summary>
        public void AddSleep(SleepEvent sleepEvent)
        {
            var existSleep = this.Sleeps.FirstOrDefault(x => x.Id == sleepEvent.Id);
            if (existSleep != null)
            {
                throw new Exception("The Sleep already exist. Please use UpdateSleep instead");
            }

            if (sleepEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The SleepEvent LoggedDate of {sleepEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Sleeps.Add(sleepEvent);
            this.ChangeUpdatedBy(sleepEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Sets whether the sleep is still running and its duration, along with the date, notes and
        /// images, on an existing sleep.
        /// </summary>
        public void UpdateSleep(string id, bool isInProgress, int duration, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existingSleep = this.Sleeps.FirstOrDefault(x => x.Id == id);
            if (existingSleep == null)
            {
                throw new Exception("The Sleep doesn't exist. Please use AddSleep instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The SleepEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event takes loggedDate first, then isInProgress and duration, while this method
            // takes isInProgress, duration and then loggedDate, so the order differs.
            existingSleep.Update(loggedDate, isInProgress, duration, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Before marking the sleep deleted, its StartTime is reset, much as DeleteBreastFeed
        /// resets a feed's in-progress values.
        /// </summary>
        public void DeleteSleep(string id, string userName)
        {
            var existSleep = this.Sleeps.FirstOrDefault(x => x.Id == id);
            if (existSleep == null)
            {
                throw new Exception($"The SleepEvent cant be found in the Sleeps for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // DateTimeOffset.MinValue is written as the start time of every sleep deleted through
            // this method.
            existSleep.StartTime = DateTimeOffset.MinValue;
            existSleep.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }
        #endregion


        #region Head Circumference Events
        /// <summary>
        /// Adds a head circumference reading once its Id is new and its logged date matches this
        /// record's day.
        /// </summary>
        public void AddHeadCircumference(HeadCircumferenceEvent headCircumference)
        {
            var existHC = this.HeadCircumferences.FirstOrDefault(x => x.Id == headCircumference.Id);
            if (existHC != null)
            {
                throw new Exception("The Head Circumference already exists. Please use UpdateHeadCircumference instead");
            }

            if (headCircumference.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The HeadCircumferenceEvent LoggedDate of {headCircumference.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.HeadCircumferences.Add(headCircumference);
            this.ChangeUpdatedBy(headCircumference.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Changes the measurement and its details; the same-day rule still limits the new
        /// loggedDate.
        /// </summary>
        public void UpdateHeadCircumference(string id, double headCircumference, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existHC = this.HeadCircumferences.FirstOrDefault(x => x.Id == id);
            if (existHC == null)
            {
                throw new Exception("The Head Circumference doesn't exist. Please use AddHeadCircumference instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The AddHeadCircumferenceEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The measurement is passed first, then loggedDate, notes, images and the user.
            existHC.Update(headCircumference, loggedDate, notes, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the head circumference deleted after finding it by Id, keeping it in
        /// HeadCircumferences.
        /// </summary>
        public void DeleteHeadCircumference(string id, string userName)
        {
            var existHC = this.HeadCircumferences.FirstOrDefault(x => x.Id == id);
            if (existHC == null)
            {
                throw new Exception($"The AddHeadCircumferenceEvent cant be found in the HeadCircumferences for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            existHC.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }
        #endregion


        #region Bath Events
        /// <summary>
        /// Adds a bath once its Id is new and its logged date falls on this record's day.
        /// </summary>
        public void AddBath(BathEvent bathEvent)
        {
            var existBath = this.Baths.FirstOrDefault(x => x.Id == bathEvent.Id);
            if (existBath != null)
            {
                throw new Exception("The Bath already exist. Please use UpdateBath instead");
            }

            if (bathEvent.LoggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BathEvent LoggedDate of {bathEvent.LoggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            this.Baths.Add(bathEvent);
            this.ChangeUpdatedBy(bathEvent.CreatedBy);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Sets the washedHair flag and the other details on an existing bath, keeping it on the
        /// same day.
        /// </summary>
        public void UpdateBath(string id, bool washedHair, DateTimeOffset loggedDate, string notes, IList<string> images, string userName)
        {
            var existBath = this.Baths.FirstOrDefault(x => x.Id == id);
            if (existBath == null)
            {
                throw new Exception("The Bath doesn't exist. Please use AddBath instead");
            }

            if (loggedDate.Date != this.LoggedDate.Date)
            {
                throw new Exception($"The BathEvent LoggedDate of {loggedDate.Date} does not match the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // The event's Update takes notes before loggedDate, the same reordering as
            // UpdateDiaper.
            existBath.Update(washedHair, notes, loggedDate, images, userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }

        /// <summary>
        /// Marks the bath deleted by Id and stamps the record with the user who deleted it.
        /// </summary>
        public void DeleteBath(string id, string userName)
        {
            var existBath = this.Baths.FirstOrDefault(x => x.Id == id);
            if (existBath == null)
            {
                throw new Exception($"The BathEvent cant be found in the Baths for the DailyChildEvent Date of {this.LoggedDate.Date}");
            }

            // As with every other kind, the bath stays in Baths and only its deleted marker
            // changes.
            existBath.MarkDeleted(userName);
            this.ChangeUpdatedBy(userName);
            this.ChangeUpdatedDate(SystemTime.UtcNow);
        }
        #endregion
    }
}
