/*
 * Lists the Sflx values and maps each one to its display label through the SflxName extension
 * method.
 */
namespace Browser.ApiMedium
{
    /// <summary>
    /// The members carry implicit values 0 to 11 in declaration order, so reordering them changes
    /// which member a stored or cast integer means.
    /// </summary>
    public enum Sflx
    {
        FDDBR,
        CWFZR,
        BSY,
        BSFWRY,
        GLY,
        CTKSRY,
        LPR,
        SBJBR,
        KPY,
        XSRY,
        QTRY,
        XZBSY
    }

    public static class SflxEx
    {
        public static string SflxName(this Sflx sflx)
        {
            switch (sflx)
            {
                case Sflx.FDDBR://法定代表人
                    return "法定代表人";
                case Sflx.CWFZR://财务负责人
                    return "财务负责人";
                case Sflx.BSY://办税员
                    return "办税员";
                case Sflx.BSFWRY://涉税服务人员
                    return "涉税服务人员";
                case Sflx.GLY://管理员
                    return "管理员";
                case Sflx.CTKSRY://出口退税人员
                    return "出口退税人员";
                case Sflx.LPR://领票人
                    return "领票人";
                case Sflx.SBJBR://社保经办人
                    return "社保经办人";
                case Sflx.KPY://开票员
                    return "开票员";
                case Sflx.XSRY://销售人员
                    return "销售人员";
                case Sflx.QTRY://其他人员
                    return "其他人员";
                case Sflx.XZBSY://行政办事员
                    return "行政办事员";
                // Reached only for values outside the twelve members, such as (Sflx)12, which then
                // get the same label as BSY.
                default:
                    return "办税员";
            }
        }
    }
}
