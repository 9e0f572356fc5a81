/*
 * Project record holding an ID, a ProjectName and a City.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 项目
    /// </summary>
    public class Net_Project_Detail
    {
        public int ID { get; set; }
        public string ProjectName { get; set; }
        public string City { get; set; }
    }
}
