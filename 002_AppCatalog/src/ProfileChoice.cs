/*
 * A read-only pair of a profile id and its label for a selection list, marked IsCurrent when the
 * id equals the selected id passed in. A blank entry built with Guid.Empty is current when
 * Guid.Empty is passed as the selected id.
 */
namespace App.Catalog
{
	class ProfileChoice
    {
		private System.Guid profileId;

		private string label;

		private bool isCurrent;


        public System.Guid ProfileId
		{
			get { return this.profileId; }
			private set { this.profileId = value; }
		}

        public string Label
		{
			get { return this.label; }
			private set { this.label = value; }
		}

        public bool IsCurrent
		{
			get { return this.isCurrent; }
			private set { this.isCurrent = value; }
		}


		internal ProfileChoice(System.Guid profileId, string label, System.Guid currentId)
		{
			this.ProfileId = profileId;
			this.Label = label;
			this.IsCurrent = ((profileId == currentId) ? true : false);
		}
	}
}
