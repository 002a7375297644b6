/*
 * Lowercase enums for a user's gender, marital status, education, ethnicity, sexual orientation
 * and connection type, grouped under the plugin's namespace.
 */
namespace FyberPlugin
{
	public enum UserGender
	{
		male,
		female,
		other
	}
	
	public enum UserMaritalStatus
	{
		single,
		relationship,
		married,
		divorced,
		engaged
	}
	
	public enum UserEducation
	{
		other,
		none,
		high_school,
		in_college,
		some_college,
		associates,
		bachelors,
		masters,
		doctorate
	}
	
	public enum UserEthnicity
	{
		asian,
		black,
		hispanic,
		indian,
		middle_eastern,
		native_american,
		pacific_islander,
		white,
		other
	}
	
	public enum UserSexualOrientation
	{
		straight,
		bisexual,
		gay,
		unknown
	}
	
	public enum UserConnection
	{
		wifi,
		/// <summary>
		/// Written as three_g because a C# identifier cannot begin with a digit.
		/// </summary>
		three_g
	}
}
