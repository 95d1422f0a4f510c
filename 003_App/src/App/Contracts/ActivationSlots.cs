/*
 * Turns the license validator's stored key segments into editable slots and writes the edited
 * slots back. The constructor copies every stored segment into a slot, then pads with empty slots
 * until there are at least two. CombineSlots trims each slot, drops the blank ones, and passes the
 * rest to SaveKeys.
 */
using System.Collections.Generic;

namespace App.Contracts
{
    internal class ActivationSlots
    {
        const int mTargetCount = 2;

        List<ActivationSlot> mServerList;

        public ActivationSlots()
        {
            mServerList = new List<ActivationSlot>(mTargetCount);

            foreach (var text in LicenseValidator.Instance.KeySegments)
            {
                mServerList.Add(new ActivationSlot(text));
            }

            // Padding only fills up to two slots, so more than two stored segments are all kept as
            // they are.
            while (mServerList.Count < mTargetCount)
            {
                mServerList.Add(new ActivationSlot(""));
            }
        }

        public IReadOnlyList<ActivationSlot> Slots
        {
            get
            {
                return mServerList;
            }
        }

        public void CombineSlots(out string errorText)
        {
            var finalList = new List<string>();
            foreach (var box in mServerList)
            {
                var trim = box.Text.Trim();
                // Blank and whitespace-only slots are skipped, so SaveKeys never receives an empty
                // key.
                if (trim != "")
                {
                    finalList.Add(trim);
                }
            }

            LicenseValidator.Instance.SaveKeys(finalList, out errorText);
        }
    }
}
