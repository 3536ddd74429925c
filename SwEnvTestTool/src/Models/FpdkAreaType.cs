/*
 * Area kinds for lookups, made up of provinces, autonomous regions and municipalities, plus
 * several separately listed cities. unKnow comes first, so a default value of this enum is unKnow.
 */
namespace SwEnvTestTool.Models
{
    public enum FpdkAreaType
    {
        unKnow,
        广东省,
        北京市,
        天津市,
        河北省,
        山西省,
        内蒙古自治区,
        辽宁省,
        吉林省,
        黑龙江省,
        上海市,
        江苏省,
        河南省,
        浙江省,
        安徽省,
        福建省,
        江西省,
        山东省,
        湖北省,
        湖南省,
        广西壮族自治区,
        海南省,
        重庆市,
        四川省,
        贵州省,
        云南省,
        西藏自治区,
        陕西省,
        甘肃省,
        青海省,
        宁夏回族自治区,
        新疆维吾尔自治区,
        大连市,
        宁波市,
        厦门市,
        青岛市,
        深圳市
    }
}
