/*
 * JSON conventions for the SDK's wire format: a naming policy that turns PascalCase property names
 * into snake_case, shared serializer options built on it, and converters that carry numbers,
 * nested JSON and enums as strings. The enum converters differ in what they accept. One takes
 * digits or member names. One takes only snake_case names precomputed from the enum. The refund
 * status one also maps three status words. Every converter reads with reader.GetString, so it
 * expects string tokens in the incoming JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using ELROLIN.Payment.PaymentSdk.Enums;

namespace ELROLIN.Payment.PaymentSdk.Serialization;

/// <summary>
/// 将属性名转换为 snake_case（如 RefundAmt -> refund_amt）。
/// </summary>
public sealed class SnakeCaseNamingPolicy : JsonNamingPolicy
{
    public static SnakeCaseNamingPolicy Instance { get; } = new();

    public override string ConvertName(string name)
    {
        // Null or empty names are returned unchanged.
        if (string.IsNullOrEmpty(name))
            return name;

        var sb = new StringBuilder(name.Length + 8);
        foreach (var ch in name)
        {
            // Each capital starts a new word and gets an underscore before it, unless it is the
            // first character or follows an underscore: RefundAmt and Refund_Amt both give
            // refund_amt, while a run of capitals splits per letter, so ID gives i_d.
            if (char.IsUpper(ch))
            {
                if (sb.Length > 0 && sb[^1] != '_')
                    sb.Append('_');

                sb.Append(char.ToLowerInvariant(ch));
            }
            else
            {
                sb.Append(ch);
            }
        }

        return sb.ToString();
    }
}

/// <summary>
/// SDK 统一的 JSON 序列化选项：snake_case 命名，写出时忽略 null 值。
/// </summary>
public static class PaymentJsonOptions
{
    /// <summary>
    /// Shared options instance: WhenWritingNull drops null properties, so unset optional fields are
    /// left out of the JSON, and the relaxed encoder writes non-ASCII text such as Chinese without
    /// escaping it.
    /// </summary>
    public static JsonSerializerOptions Default { get; } = new()
    {
        PropertyNamingPolicy = SnakeCaseNamingPolicy.Instance,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };
}

/// <summary>
/// 将数值以字符串形式读写；decimal 写出时保留两位小数。
/// </summary>
public sealed class NumericAsStringConverter<T> : JsonConverter<T>
    where T : struct
{
    /// <summary>
    /// Empty or whitespace text gives default(T), such as zero; other text is converted with the
    /// invariant culture, so "12.50" reads as 12.50m, and text that does not parse makes
    /// Convert.ChangeType throw a FormatException.
    /// </summary>
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var raw = reader.GetString();
        if (string.IsNullOrWhiteSpace(raw))
            return default;
        return (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        // decimal is always written with exactly two decimals, so 12.5m writes "12.50" and 3m
        // writes "3.00".
        if (typeof(T) == typeof(decimal))
        {
            var d = (decimal)(object)value;
            writer.WriteStringValue(d.ToString("F2", CultureInfo.InvariantCulture));
            return;
        }

        // Every other type uses its invariant-culture text, so 42 writes "42".
        writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
    }
}

/// <summary>
/// JSON 字符串类型转换：
/// 读：将字符串内容按 JSON 反序列化；
/// 写：将值序列化为 JSON 后作为字符串输出。
/// </summary>
public sealed class JsonStringConverter<T> : JsonConverter<T>
{
    /// <summary>
    /// The field holds JSON encoded inside a string, and that inner text is parsed again with the
    /// same options, so snake_case names apply inside it too.
    /// </summary>
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var raw = reader.GetString();
        // A null string yields default(T) without parsing.
        if (raw is null)
            return default;
        return JsonSerializer.Deserialize<T>(raw, options);
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        // The value is serialized with the same options and written as one quoted string, so a
        // list goes out as "[...]" inside quotes.
        writer.WriteStringValue(JsonSerializer.Serialize(value, options));
    }
}

/// <summary>
/// 支持将数字字符串转换为枚举或枚举为数字字符串：
/// - 输入 "0"/"1" → 对应枚举；输入枚举名 → 对应枚举；
/// - 输出统一为数值字符串。
/// </summary>
public sealed class StringIntEnumConverter<TEnum> : JsonConverter<TEnum>
    where TEnum : struct, Enum
{
    /// <summary>
    /// Digits are tried before names, and any integer is cast directly, so "7" yields (TEnum)7
    /// whether or not a member has that value. The boxed-int cast needs an enum whose underlying
    /// type is int. Otherwise a member name is matched ignoring case.
    /// </summary>
    public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var raw = reader.GetString();

        // 先按数字解析（"0" → 0）
        if (raw is not null && int.TryParse(raw, out var number))
            return (TEnum)(object)number;

        // 再按枚举名解析
        if (Enum.TryParse(typeof(TEnum), raw, ignoreCase: true, out var enumValue))
            return (TEnum)enumValue;

        // Reached for null or for text that is neither an integer nor a member name.
        throw new JsonException($"无法将 '{raw}' 转为枚举 {typeof(TEnum).Name}");
    }

    public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
    {
        // Writes the numeric value, not the name, so a member with value 1 goes out as "1".
        writer.WriteStringValue(Convert.ToInt32(value).ToString());
    }
}

/// <summary>
/// 按 snake_case 枚举名读写枚举值（读取时不区分大小写）。
/// </summary>
public sealed class SnakeCaseNameEnumConverter<TEnum> : JsonConverter<TEnum>
    where TEnum : struct, Enum
{
    /// <summary>
    /// Reads ignore case, so each member's snake_case name matches in any casing.
    /// </summary>
    private readonly Dictionary<string, TEnum> _nameToValueMap = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Reverse map used when writing.
    /// </summary>
    private readonly Dictionary<TEnum, string> _valueToNameMap = new();

    public SnakeCaseNameEnumConverter()
    {
        // Built once per converter instance from every member, so a member named PartRefund maps
        // to and from part_refund.
        foreach (var item in Enum.GetValues(typeof(TEnum)).Cast<TEnum>())
        {
            // 枚举名按 snake_case 写出，方便与接口文档对齐
            var name = SnakeCaseNamingPolicy.Instance.ConvertName(item.ToString());
            _nameToValueMap[name] = item;
            _valueToNameMap[item] = name;
        }
    }

    public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var raw = reader.GetString();

        // 按枚举名匹配
        if (raw is not null && _nameToValueMap.TryGetValue(raw, out var v))
            return v;

        // Only the precomputed names are accepted: digits and multi-word PascalCase names such as
        // "PartRefund" throw, because they never equal "part_refund" even ignoring case.
        throw new JsonException($"无法将 '{raw}' 转为枚举 {typeof(TEnum).Name}");
    }

    public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
    {
        // The indexer throws KeyNotFoundException for a value that is not a defined member, such
        // as one cast from an undefined integer.
        writer.WriteStringValue(_valueToNameMap[value]);
    }
}

/// <summary>
/// 退款状态特殊映射：
/// 兼容字符串 "success"/"fail"/"processing"，以及数字或枚举名；
/// 写出为数值字符串。
/// </summary>
public sealed class RefundStatusConverter : JsonConverter<RefundStatus>
{
    public override RefundStatus Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var raw = reader.GetString();

        // Null, empty or whitespace text reads as RefundStatus.None instead of failing.
        if (string.IsNullOrWhiteSpace(raw))
            return RefundStatus.None;

        // The three status words match exactly and case-sensitively, so "SUCCESS" skips them and
        // falls through to the case-insensitive enum-name parse. Digits are cast directly, so "2"
        // gives (RefundStatus)2. Anything else throws JsonException.
        var normalized = raw switch
        {
            "processing" => RefundStatus.Refunding,
            "success" => RefundStatus.Success,
            "fail" => RefundStatus.Fail,
            _ when int.TryParse(raw, out var n) => (RefundStatus)n,
            _ => Enum.TryParse<RefundStatus>(raw, ignoreCase: true, out var e) ? e :
                   throw new JsonException($"无法将 '{raw}' 转为枚举 {nameof(RefundStatus)}"),
        };

        return normalized;
    }

    public override void Write(Utf8JsonWriter writer, RefundStatus value, JsonSerializerOptions options)
    {
        // Always writes the numeric value, so a status read from "success" is written back as its
        // number.
        writer.WriteStringValue(Convert.ToInt32(value).ToString());
    }
}
