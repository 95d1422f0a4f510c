/*
 * Picks an icon element for a view group. A group with no grouping field gets the IconNoGrouping
 * resource. Otherwise the group's field name and display value are joined into a key, and a fixed
 * table maps known keys to named resources. Any other key gets a bold TextBlock showing the
 * group's IconSubstitute text.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CymeNex;
using CymeNex.Design.View;

namespace IxbeFen.Utility
{
    public class ViewGroupIconTranslator
	{
		/// <summary>
		/// Resource lookup is deferred until a key matches, so only the matched entry calls
		/// FindResource.
		/// </summary>
		private delegate FrameworkElement IconFactory();

		/// <summary>
		/// Filled once on the first call and reused by every later call; keys are matched
		/// case-sensitively.
		/// </summary>
		private static Dictionary<string, IconFactory> message;

		public static FrameworkElement GetViewGroupIcon(FrameworkElement elementToUseForFindResource, ViewGroupListItem viewGroup)
		{
			if (message == null)
			{
				message = new Dictionary<string, IconFactory>();
                // A group whose field is named "_qi_code" with display value "complete" forms the
                // key "_qi_code_complete" and gets the IconComplete resource.
                message.Add("_qi_code_complete", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconComplete"));
                message.Add("_qi_code_incomplete", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconIncomplete"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_42cd7e2b-c389-41c6-8f58-d5711d8f1017_Complete", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconComplete"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_42cd7e2b-c389-41c6-8f58-d5711d8f1017_Incomplete", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconIncomplete"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_To Do", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconToDo"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_Passed", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconPass"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_QA Passed", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconPass"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_Failed", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconFail"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_QA Failed", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconFail"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_To be examined", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconQuestionMark"));
                message.Add("4efc02ed-c602-43d1-9fe4-6fa4d9bdb850_@b4f1ea0b-759e-4954-96f8-91e65f172e7f_Not yet started", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconUnstarted"));
                message.Add("fcb7e698-2fb7-4bc8-9fb8-9e797515ca32_6cebe968-df6b-4541-aefc-652eff056876_To Do", () => (FrameworkElement)elementToUseForFindResource.FindResource("IconToDo"));
            }

			if (viewGroup.ViewGroupField == null)
			{
				// FindResource throws if the named resource cannot be found from the given
				// element.
				return (FrameworkElement)elementToUseForFindResource.FindResource("IconNoGrouping");
			}

			// The key is the field name, an underscore, then the display value, so both parts must
			// match a table entry exactly.
			string strCustomerIconKey = viewGroup.ViewGroupField.Name + "_" + viewGroup.DisplayValue;

			if (message.ContainsKey(strCustomerIconKey))
			{
				// Each hit calls FindResource again, so the result is whatever resource the
				// element finds at that moment.
				var buildResult = message[strCustomerIconKey].Invoke();

				return buildResult;
			}

			// The fallback is 16 units wide, about the same width as an icon, and shows the
			// group's IconSubstitute text in bold.
			return new TextBlock() { Text = viewGroup.IconSubstitute, FontWeight = FontWeights.Bold, Width = 16 };
		}
	}
}
