// The render system's default effect: transforms each vertex, takes its colour and, while
// LIGHTING is on, lights it with the ambient term, the scene light (LIGHT, directional) and the
// cursor light (LIGHT2, a point light fading out at its radius).

struct LightStruct
{
    float3 Direction;
    float3 Position;
    float4 Ambient;
    float4 Diffuse;
    float4 Specular;
    float SpotInnerCone;
    float SpotOuterCone;
    float Radius;
};

struct MaterialStruct
{
    float4 Ambient;
    float4 Diffuse;
    float4 Emissive;
    float4 Specular;
    float Shininess;
};

bool Lighting : LIGHTING = true;
float4x4 World : WORLD;
float4x4 View : VIEW;
float4x4 Projection : PROJECTION;
float4x4 WorldInvTranspose : WORLDINVTRANSPOSE;
float4x4 WorldViewProjection : WORLDVIEWPROJECTION;
float4 AmbientColor : AMBIENTCOLOR;
float3 CameraPosition : CAMERAPOSITION;
float AmbientIntensity : AMBIENTINTENSITY;
LightStruct Light : LIGHT;
LightStruct Light2 : LIGHT2;
MaterialStruct Material : MATERIAL;

struct VertexInput
{
    float4 Position : POSITION;
    float4 Normal : NORMAL;
    float4 Color : COLOR0;
};

struct VertexOutput
{
    float4 Position : POSITION;
    float4 Color : COLOR0;
};

float4 Shade(LightStruct light, float3 toLight, float3 normal, float3 toEye, float attenuation)
{
    float diffuse = saturate(dot(normal, toLight));
    float specular = diffuse > 0 ? pow(saturate(dot(normal, normalize(toLight + toEye))), Material.Shininess) : 0;
    return attenuation * (light.Ambient * Material.Ambient + diffuse * light.Diffuse * Material.Diffuse +
        specular * light.Specular * Material.Specular);
}

VertexOutput VS(VertexInput input)
{
    VertexOutput output;
    float4 position = float4(input.Position.xyz, 1);
    output.Position = mul(position, WorldViewProjection);
    output.Color = input.Color;
    if (Lighting)
    {
        float3 worldPosition = mul(position, World).xyz;
        float3 normal = normalize(mul(input.Normal.xyz, (float3x3)World));
        float3 toEye = normalize(CameraPosition - worldPosition);
        float3 toCursor = Light2.Position - worldPosition;
        float4 light = AmbientIntensity * AmbientColor + Material.Emissive +
            Shade(Light, normalize(-Light.Direction), normal, toEye, 1) +
            Shade(Light2, normalize(toCursor), normal, toEye, saturate(1 - length(toCursor) / Light2.Radius));
        output.Color = float4(input.Color.rgb * light.rgb, input.Color.a);
    }
    return output;
}

float4 PS(float4 color : COLOR0) : COLOR0
{
    return color;
}

technique Default
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
