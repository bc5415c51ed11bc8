/*
 * When the container starts this component, one SQL batch deletes chart rows with a null
 * modifyerid and hassynergy 0. It then deletes drafts whose chart no longer exists.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using Castle.Core;

namespace RelationshipDepict.Business.Starttable
{
    [IocRegister(typeof(IStartable),IocComponentType.Startable)]
    public class Init : IStartable
    {
        IMysqlDb DBContext;

        public Init(IMysqlDb dbContext)
        {
            DBContext = dbContext;
        }

        /// <summary>
        /// Order matters: the chart delete runs first, so the second delete's left join also
        /// catches drafts pointing at charts just removed.
        /// </summary>
        public void Start()
        {
            //删除主办者重复导入时，未生产的导图
            //删除无对应导图的会草稿
            DBContext.SqlDapper.ExecuteCommand(@"delete from t_rs_thinkingchart where  modifyerid is null and hassynergy=0;
                delete from t_rs_thinking_draft where id in(
                SELECT d.id from t_rs_thinking_draft d LEFT JOIN t_rs_thinkingchart t on d.DraftDiagramId=t.ID where t.id is null);");
        }

        public void Stop()
        {

        }
       
    }


}
