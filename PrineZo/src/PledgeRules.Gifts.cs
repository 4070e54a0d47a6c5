/*
 * Turns offering gifts into PledgeGiftSlice records that PledgeRules matches by person, fund and
 * date. A gift with allocation lines yields one slice per line, with that line's fund and amount.
 * A gift without lines yields one slice from its own fund and amount. Slice dates drop the time of
 * day.
 */
using System.Collections.Generic;

namespace PrineZo
{
    public static partial class PledgeRules
    {
        /// <summary>Splits counted gifts from known people into one slice per fund line.</summary>
        public static List<PledgeGiftSlice> Slices(IEnumerable<OfferingDatabase.OfferingGift> gifts)
        {
            var slices = new List<PledgeGiftSlice>();
            if (gifts == null)
            {
                return slices;
            }

            foreach (OfferingDatabase.OfferingGift gift in gifts)
            {
                // A gift yields no slice when it has no person, has a person id of zero or less,
                // or has a status that GiftStatusSkipsTotals flags.
                if (!gift.PersonId.HasValue || gift.PersonId.Value <= 0 || OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus))
                {
                    continue;
                }

                if (gift.Allocations != null && gift.Allocations.Count > 0)
                {
                    foreach (OfferingDatabase.OfferingAllocation line in gift.Allocations)
                    {
                        slices.Add(new PledgeGiftSlice { PersonId = gift.PersonId.Value, FundId = line.FundId, Date = gift.OfferingDate.Date, Amount = line.Amount });
                    }
                }
                else
                {
                    slices.Add(new PledgeGiftSlice { PersonId = gift.PersonId.Value, FundId = gift.FundId, Date = gift.OfferingDate.Date, Amount = gift.Amount });
                }
            }

            return slices;
        }
    }
}
