/*
 * Maps one player's account record to a DynamoDB table through the AWS SDK object persistence
 * model. AccountId is the hash key, and no range key is declared. Each property is stored as an
 * attribute of the same name. The record holds profile values (name, body id, chapter, level),
 * experience, currencies, VIP level and points, and an attendance count. Equipped costume, pet and
 * force metal entries are kept as strings, one per named character or pet type. Experience and
 * most currencies are doubles, VipPoint is an unsigned long, and BlueGem is an int.
 */
using Amazon.DynamoDBv2.DataModel;

[DynamoDBTable("OneMoreTimeUserInfo")]
public class UserInfo
{
    [DynamoDBHashKey]
    public string AccountId { get; set; }
    [DynamoDBProperty]
    public string UserName { get; set; }
    [DynamoDBProperty]
    public int BodyId { get; set; }
    [DynamoDBProperty]
    public int Chapter { get; set; }
    [DynamoDBProperty]
    public int UserLevel { get; set; }
    [DynamoDBProperty]
    public double TotalExp { get; set; }
    [DynamoDBProperty]
    public double Exp { get; set; }
    [DynamoDBProperty]
    public double Gem { get; set; }
    [DynamoDBProperty]
    public double Relic { get; set; }
    [DynamoDBProperty]
    public int VipLevel { get; set; }
    [DynamoDBProperty]
    public ulong VipPoint { get; set; }
    [DynamoDBProperty]
    public bool IsUseForceMetal { get; set; }
    [DynamoDBProperty]
    public int AttendanceCount { get; set; }
    [DynamoDBProperty]
    public string EquippedKevineCostume { get; set; }
    [DynamoDBProperty]
    public string EquippedSiyeonCostume { get; set; }
    [DynamoDBProperty]
    public string EquippedWilliamCostume { get; set; }
    [DynamoDBProperty]
    public string EquippedMarcoCostume { get; set; }
    [DynamoDBProperty]
    public string EquippedAtypePet { get; set; }
    [DynamoDBProperty]
    public string EquippedBtypePet { get; set; }
    [DynamoDBProperty]
    public string EquippedCtypePet { get; set; }
    [DynamoDBProperty]
    public string EquippedDtypePet { get; set; }
    [DynamoDBProperty]
    public string EquippedKevineForceMetal { get; set; }
    [DynamoDBProperty]
    public string EquippedSiyeonForceMetal { get; set; }
    [DynamoDBProperty]
    public string EquippedWilliamForceMetal { get; set; }
    [DynamoDBProperty]
    public string EquippedMarcoForceMetal { get; set; }
    [DynamoDBProperty]
    public int BlueGem { get; set; }
}
