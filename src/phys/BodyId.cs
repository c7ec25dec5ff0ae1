namespace phys
{
    /// <summary>
    /// 物体の ID。値はグループの中で一意であればよく、名前付きの値は logic.ID が持ちます。
    /// </summary>
    public enum BodyId : uint
    {
    }
}
