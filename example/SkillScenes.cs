// Placeholder: builds the SkillScenes scenes (to be written).
namespace Example
{
    public static class SkillScenes
    {
        public static void BuildCharaSkill() { }
    }
}
