namespace RelationshipDepict.Business
{
    /// <summary>
    /// 自动获取对方账号处理接口
    /// </summary>
    public  interface IImportHandle
    {
        /// <summary>
        /// 处理任务银行流水
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="diffTimes"></param>
        void RepeatBankDataHandle(string taskId,int diffTimes);


        /// <summary>
        /// Processes the bank bills just imported into the task.
        /// </summary>
        void ImportBankDataHandle(string taskid);
        
    }
}
