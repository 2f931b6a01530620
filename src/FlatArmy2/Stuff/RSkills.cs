/*
 * Loads skill rows from Skills.csv data, sorts them by Id, links each skill to the skills it
 * requires, and stores the list in StuffHolder.Skills.
 */
using System.Collections.Generic;

using System.Linq;



using DalriVex.Center;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{

	[RecieveFrom("Skills.csv")]

	class RSkills : BaseReceiver

	{

		public override void Recieve (string data)

		{

			List<StuffSkill> skills = LoadData<StuffSkill>(data);


				skills = skills.OrderBy( o => o.Id).ToList();


			skills.ForEach(item =>

			{

				// Because the list is sorted first, Parents come out in Id order; required ids
				// with no row are ignored.
				item.Parents = skills.Where(o => item.ReqSkills.Contains (o.Id)).ToList();

			});



			StuffHolder.Skills = skills;

		}

	}

}
