/*
 * Parses a check response document into offer and reward lists. After the base class sets
 * IsSuccess, each child element of the first offer_list and of the first reward_list descendant
 * becomes one Offer or Reward, in document order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DalriVex.Center.Client.Response
{
    class CheckResponse : BaseResponse
    {
        public CheckResponse(XDocument doc)
            : base(doc)
        {
            // Empty arrays are set first, so a failed response still exposes empty, non-null
            // sequences.
            Offers = new Offer[0];
            Rewards = new Reward[0];

            if (!IsSuccess)
                return;

            var root = doc.FirstNode as XElement;

            var offers = new List<Offer>();
            var rewards = new List<Reward>();

            // If no offer_list element exists, FirstOrDefault yields null and the loop below
            // throws. The same holds for reward_list.
            var offerListNode = root.Descendants("offer_list").FirstOrDefault();

            foreach (var item in offerListNode.Elements())
            {
                var offer = new Offer(item);
                offers.Add(offer);
            }

            var rewardListNode = root.Descendants("reward_list").FirstOrDefault();

            foreach (var item in rewardListNode.Elements())
            {
                var reward = new Reward(item);
                rewards.Add(reward);
            }

            Offers = offers;
            Rewards = rewards;
        }

        public IEnumerable<Offer> Offers { get; private set; }
        public IEnumerable<Reward> Rewards { get; private set; }
    }
}
