namespace RelationshipDepict.Analysis
{
	/// <summary>
	/// 标签类型
	/// </summary>
	public enum TagFlagType
	{
		归属地,
		对象标签,
		出入账,
		交易户名,
		账单标签
	};
}
