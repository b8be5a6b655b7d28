/*
 * Static helpers that turn driver configuration requests into JPEG2000 video encoder settings and
 * keep per-profile data inside each profile's nested extension XML. BuildVideoEncoderConfiguration
 * reads codec, quality, frame rate, resolution and crop ratios from parameter sets and writes them
 * into the encoder configuration. It reports whether anything changed; frame rate is stored in the
 * profile's PeriodTime element rather than in the encoder configuration. Encoder and analytics
 * configurations are serialized with XmlSerializer into XmlElements in
 * Profile.Extension.Extension.Any, next to the default streaming elements, and are later found by
 * element name and deserialized. Option helpers format the allowed frame rates and resolutions as
 * comma-separated lists and clamp a configuration to the device options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriversInterfaces;
using Microsoft.Ccr.Core;
using UnitDriverCommon;
using Cameras.Common;
using UnitDriverBase;
using Cameras.Common.Parameters;
using OnvifServicesLatest;
using OnvifCommon;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;

namespace NordaDex
{
    /// <summary>
    /// Most members are extension methods on Profile, ProfileExtension2, XmlElement and the
    /// Normetor configuration types.
    /// </summary>
    public static class NormetorMediaHelpers
    {
        /// <summary>
        /// Lowest frame rate that ExtractAndConvertFramerateRangeToList will list, so a range
        /// starting at 0 begins its list at 1.
        /// </summary>
        private const int MinimalFramerateValue = 1;
        /// <summary>
        /// Bounds of the quality scale used on the parameter side; BuildVideoEncoderConfiguration
        /// maps values from this scale to the entity's own bounds.
        /// </summary>
        private const int MinimalQLevel = 0;
        private const int MaximalQLevel = 100;

        /// <summary>
        /// Namespace given to every element created for the profile extension, so that the elements
        /// carry the onv prefix in their names.
        /// </summary>
        private const string OnvifSchemaNamespace = "http://www.onvif.org/ver10/schema";
        /// <summary>
        /// Elements are matched by qualified name, so only a PeriodTime element carrying exactly
        /// this prefix is found.
        /// </summary>
        private const string PeriodTimeElementName = "onv:PeriodTime";
        /// <summary>
        /// Period in microseconds between frames: 40000 µs is 40 ms, which GetFPS reads as 25 fps.
        /// </summary>
        private const int DefaultPeriodTime = 40000;

        /// <summary>
        /// Appends one JPEG2000 profile per stream to the list. All new profiles share the same
        /// videoSourceConfig instance.
        /// </summary>
        public static void MapProfilesToVideoSourceConfiguration(VideoSourceConfiguration videoSourceConfig, int videoSourceNumber, int jpeg2000Streams, ref List<Profile> refProfileList)
        {
            // A null list is replaced, and the ref parameter hands the new list back to the
            // caller.
            if (refProfileList == null)
            {
                refProfileList = new List<Profile>();
            }

            // Stream indexes are 1-based; zero or a negative stream count adds nothing.
            for (int jpeg2000Index = 1; jpeg2000Index <= jpeg2000Streams; jpeg2000Index++)
            {
                // Token example: stream 2 of video source 1 gives "OmniV4I2jpeg2000S1".
                var profile = new Profile
                {
                    token = string.Format("{0}{1}{2}jpeg2000S{3}", "OmniV4", "I", jpeg2000Index, videoSourceNumber),
                    VideoSourceConfiguration = videoSourceConfig,
                };

                // The new configuration has only Encoding set; it is serialized into the profile's
                // extension elements rather than kept as a field.
                profile.SetVideoEncoderConfiguration(new NormetorMedia.NormetorVideoEncoderConfiguration { Encoding = NormetorMedia.NormetorVideoEncoding.JPEG2000 });

                refProfileList.Add(profile);
            }
        }

        /// <summary>
        /// Returns the allowed frame rates as a comma-separated string, capped at maxFrameRate;
        /// returns an empty string for non-JPEG2000 codecs or an unusable range.
        /// </summary>
        public static string ExtractAndConvertFramerateRangeToList(NormetorMedia.NormetorVideoEncoding codec, NormetorMedia.NormetorVideoEncoderConfigurationOptions veco, int maxFrameRate)
        {
            IntRange rangeVal = null;
            if (codec == NormetorMedia.NormetorVideoEncoding.JPEG2000)
            {
                rangeVal = veco.JPEG2000.FrameRateRange;
            }

            // The cap is written into the options object's own range, so the lowered Max is still
            // there after this call returns.
            if (rangeVal != null && rangeVal.Max > maxFrameRate)
            {
                rangeVal.Max = maxFrameRate;
            }

            StringBuilder resList = new StringBuilder();
            // Skips ranges with Min above Max or with Max below 1, so the result never lists 0 or
            // a negative rate.
            if (rangeVal != null && rangeVal.Min <= rangeVal.Max && rangeVal.Max >= MinimalFramerateValue)
            {
                // Example: Min 0, Max 30 and maxFrameRate 25 produce "1,2,...,24,25". The loop
                // stops before Max, and Max is appended last without a trailing comma.
                for (int i = Math.Max(rangeVal.Min, MinimalFramerateValue); i < rangeVal.Max; i++)
                {
                    resList.Append(i).Append(",");
                }

                resList.Append(rangeVal.Max.ToString());
            }
            return resList.ToString();
        }

        /// <summary>
        /// Lists the available JPEG2000 resolutions as "WxH" entries, for example
        /// "1920x1080,1280x720"; any other codec or a null array gives an empty string.
        /// </summary>
        public static string ConvertOnvifResolutionToList(NormetorMedia.NormetorVideoEncoding codec, NormetorMedia.NormetorVideoEncoderConfigurationOptions veco)
        {
            VideoResolution[] resVal = null;
            string resolutions = string.Empty;
            if (codec == NormetorMedia.NormetorVideoEncoding.JPEG2000)
            {
                resVal = veco.JPEG2000.ResolutionsAvailable;
            }

            if (resVal != null)
            {
                resolutions = string.Join(",", resVal.Select(resolution => string.Format("{0}x{1}", resolution.Width, resolution.Height)));
            }

            return resolutions;
        }
        /// <summary>
        /// Every input, including null and unknown strings, yields JPEG2000.
        /// </summary>
        public static NormetorMedia.NormetorVideoEncoding ConvertCodecToVideoEncoding(string value)
        {
            if (value == "jpeg2000")
            {
                return NormetorMedia.NormetorVideoEncoding.JPEG2000;
            }

            return NormetorMedia.NormetorVideoEncoding.JPEG2000;
        }

        /// /////////////////////////////////////////////////////////////////////////////////////////
        ///  Build VideoEncoderConfiguration Methods
        /// /////////////////////////////////////////////////////////////////////////////////////////

        public static bool BuildVideoEncoderConfiguration(EntityCaps currentEntityCaps, SetConfigParams setConfigParams, NormetorMedia.NormetorVideoEncoderConfigurationOptions veco, int maxFrameRate, ref NormetorMedia.NormetorVideoEncoderConfiguration vec, ref Profile profile, out bool profileUpdated)
        {
            // Returns true if any encoder setting changed. profileUpdated is set only when the
            // frame rate stored on the profile was changed.
            bool anyChanges = false;
            profileUpdated = false;
            // New codec configuration.
            var codecVal = currentEntityCaps.Params.GetPairOfType(ParameterType.UniqueIDString).Value;
            // The codec is read from the entity's UniqueIDString parameter, so the requested
            // settings do not choose it.
            NormetorMedia.NormetorVideoEncoding newCodec = ConvertCodecToVideoEncoding(codecVal);

            if (vec.Encoding != newCodec)
            {
                vec.Encoding = newCodec;
                anyChanges = true;
            }

            // The entity's internal MaxQValue and MinQValue parameters override the default 100
            // and 0 bounds used for the quality conversion below.
            ParamValuePair minimalQLevelPair;
            int maxQLevel = MaximalQLevel;
            if (currentEntityCaps.InternalParams.TryGetValue(ParameterType.MaxQValue, out minimalQLevelPair))
            {
                minimalQLevelPair.TryGetIntValue(ref maxQLevel);
            }

            ParamValuePair maxQLevelPair;
            int minQLevel = MinimalQLevel;
            if (currentEntityCaps.InternalParams.TryGetValue(ParameterType.MinQValue, out maxQLevelPair))
            {
                maxQLevelPair.TryGetIntValue(ref minQLevel);
            }

            // Quality
            int qualityValue = 0;
            // Quality is applied only if the QValue parameter is present and parses as an integer;
            // otherwise vec.Quality stays as it was.
            if (setConfigParams.Params.Contains(ParameterType.QValue) && setConfigParams.Params.GetPairOfType(ParameterType.QValue).TryGetIntValue(ref qualityValue))
            {
                // The value is converted from the fixed 0–100 scale to the entity's
                // minQLevel–maxQLevel bounds before it is compared.
                qualityValue = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(MinimalQLevel, MaximalQLevel, minQLevel, maxQLevel, qualityValue);

                if (qualityValue != vec.Quality)
                {
                    vec.Quality = qualityValue;
                    anyChanges = true;
                }
            }

            // Framerate
            int framerateValue = 0;

            if (setConfigParams.Params.Contains(ParameterType.FpsValue) && setConfigParams.Params.GetPairOfType(ParameterType.FpsValue).TryGetIntValue(ref framerateValue))
            {
                // A requested rate above the cap is lowered to it: asking for 60 with maxFrameRate
                // 30 stores 30.
                framerateValue = Math.Min(framerateValue, maxFrameRate);

                // The current rate comes from the profile's PeriodTime element, because the frame
                // rate is not held in vec.
                if (GetFPS(profile) != framerateValue)
                {
                    SetFPS(profile, framerateValue);
                    anyChanges = true;
                    profileUpdated = true;
                }
            }

            // Resolution
            int widthVal;
            int heightVal;
            // vec.Resolution must already be non-null, because its Width and Height are set in
            // place.
            if (setConfigParams.Params.Contains(ParameterType.VideoResolutionString) &&
                VideoResolutionsHelpers.TryConvertParamValuePairResolution(setConfigParams.Params.GetPairOfType(ParameterType.VideoResolutionString), out widthVal, out heightVal))
            {
                if (vec.Resolution.Width != widthVal || vec.Resolution.Height != heightVal)
                {
                    vec.Resolution.Width = widthVal;
                    vec.Resolution.Height = heightVal;
                    anyChanges = true;
                }
            }

            double cropXRatio = 0d;
            double cropYRatio = 0d;
            double cropWidthRatio = 0d;
            double cropHeightRatio = 0d;

            // Cropping runs only when all four ratios are present and parse as doubles; if any one
            // is missing, the whole crop step is skipped.
            if (setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_CropXRatio, out ParamValuePair pairX) && pairX.TryGetDoubleValue(ref cropXRatio) &&
                setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_CropYRatio, out ParamValuePair pairY) && pairY.TryGetDoubleValue(ref cropYRatio) &&
                setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_CropWidthRatio, out ParamValuePair pairWidth) && pairWidth.TryGetDoubleValue(ref cropWidthRatio) &&
                setConfigParams.Params.TryGetValue(ParameterType.VideoInput_Stream_CropHeightRatio, out ParamValuePair pairHeight) && pairHeight.TryGetDoubleValue(ref cropHeightRatio))
            {
                // Runs after the resolution step, because CalculateBestCropping derives its scale
                // from vec.Resolution and may then overwrite it. The |= keeps changes made by
                // earlier steps.
                anyChanges |= CalculateBestCropping(ref vec, veco, (float)cropXRatio, (float)cropYRatio, (float)cropWidthRatio, (float)cropHeightRatio);
            }

            return anyChanges;
        }

        /// <summary>
        /// Turns crop ratios in the 0–1 range into a power-of-two scale, an output resolution and a
        /// translate offset. vec.JPEG2000EncoderSettings with its Scale and Translate, and
        /// veco.JPEG2000, must be non-null.
        /// </summary>
        private static bool CalculateBestCropping(ref NormetorMedia.NormetorVideoEncoderConfiguration vec, NormetorMedia.NormetorVideoEncoderConfigurationOptions veco, float cropXRatio, float cropYRatio, float cropWidthRatio, float cropHeightRatio)
        {
            bool anyChanges = false;

            // Check strength of scaling required
            if (cropWidthRatio != 0 && cropHeightRatio != 0)
            {
                // Scale limits are turned into log2 exponents so CalculateRatio can clamp in
                // exponent space: a range of 0.125 to 1 becomes -3 to 0.
                float minScale = (float)Math.Log(veco.JPEG2000.ScaleRange.XRange.Min, 2);
                float maxScale = (float)Math.Log(veco.JPEG2000.ScaleRange.XRange.Max, 2);
                float scaleX = CalculateRatio(vec.Resolution.Width, cropWidthRatio, veco.JPEG2000.TranslateRange.XRange.Max, minScale, maxScale);

                minScale = (float)Math.Log(veco.JPEG2000.ScaleRange.YRange.Min, 2);
                maxScale = (float)Math.Log(veco.JPEG2000.ScaleRange.YRange.Max, 2);
                float scaleY = CalculateRatio(vec.Resolution.Height, cropHeightRatio, veco.JPEG2000.TranslateRange.YRange.Max, minScale, maxScale);

                if (scaleX != vec.JPEG2000EncoderSettings.Scale.x || scaleY != vec.JPEG2000EncoderSettings.Scale.y)
                {
                    anyChanges = true;
                    vec.JPEG2000EncoderSettings.Scale.x = scaleX;
                    vec.JPEG2000EncoderSettings.Scale.y = scaleY;
                }

                // The output size is taken from the quantized scale and not the requested one.
                // With a TranslateRange Max of 4095, scale 0.5 and width ratio 0.5,
                // (4095+1)*0.5*0.5 gives 1024.
                int vecWidth = (int)((veco.JPEG2000.TranslateRange.XRange.Max + 1) * vec.JPEG2000EncoderSettings.Scale.x * cropWidthRatio);
                int vecHeight = (int)((veco.JPEG2000.TranslateRange.YRange.Max + 1) * vec.JPEG2000EncoderSettings.Scale.y * cropHeightRatio);
                if (vec.Resolution.Width != vecWidth || vec.Resolution.Height != vecHeight)
                {
                    anyChanges = true;
                    vec.Resolution.Width = vecWidth;
                    vec.Resolution.Height = vecHeight;
                }
            }

            // The translate offset is updated even when a width or height ratio is zero and
            // scaling is skipped.
            int translateX = (int)(veco.JPEG2000.TranslateRange.XRange.Max * cropXRatio);
            // Y is counted from the far edge of the crop: Max 4095, cropY 0.25 and height 0.5 give
            // 4095 - 4095*0.75 = 1023.75, which truncates to 1023. The sum is capped at 1, so a
            // crop past the edge gives 0.
            int translateY = (int)(veco.JPEG2000.TranslateRange.YRange.Max - veco.JPEG2000.TranslateRange.YRange.Max * Math.Min(cropYRatio + cropHeightRatio, 1));

            if (translateX != vec.JPEG2000EncoderSettings.Translate.x || translateY != vec.JPEG2000EncoderSettings.Translate.y)
            {
                anyChanges = true;
                vec.JPEG2000EncoderSettings.Translate.x = translateX;
                vec.JPEG2000EncoderSettings.Translate.y = translateY;
            }

            return anyChanges;
        }

        /// <summary>
        /// Picks the power of two closest, in log2 terms, to the requested size over the maximum
        /// size, clamped to the allowed exponents.
        /// </summary>
        private static float CalculateRatio(float currentResolution, float cropRatio, float maxResolution, float minScale, float maxScale)
        {
            float xScaleVal = 1;
            // Example: width 1024 with crop ratio 0.5 means a full-frame size of 2048.
            float invCropRatio = currentResolution / cropRatio;
            if (invCropRatio != 0)
            {
                // Continuing the example with maxResolution 4095: 2048/4095 ≈ 0.5001, and log2 of
                // that is ≈ -0.9997.
                xScaleVal = invCropRatio / maxResolution;

                double xPow = Math.Log(xScaleVal, 2);
                xPow = Math.Max(Math.Min(xPow, maxScale), minScale);
                // Rounds to a whole exponent, here -1, so the result is 0.5. Math.Round rounds
                // midpoints to the even number, so -0.5 becomes 0 and gives scale 1.
                xPow = Math.Round(xPow, 0);

                // If the current resolution is 0, the method returns 1 without using the clamp at
                // all.
                xScaleVal = (float)Math.Pow(2, xPow);
            }
            return xScaleVal;
        }

        //Serializes NormetorVideoEncoderConfiguration and sets it as onv:Extension elem for profile
        #region VEC

        static XmlSerializer m_vecSerializer =
            new XmlSerializer(typeof(NormetorMedia.NormetorVideoEncoderConfiguration));

        //Connects NormetorVideoEncoderConfiguration with corresponding profile 
        // so that it is kept with the profile
        public static void SetVideoEncoderConfiguration(this Profile normetorProfile, NormetorMedia.NormetorVideoEncoderConfiguration vec)
        {
            // Missing extension layers are created first so the Any array can be written below.
            if (!normetorProfile.IsExtensionsSet())
            {
                normetorProfile.Extension = new ProfileExtension()
                {
                    Extension = new ProfileExtension2()
                };
            }

            // Any earlier VEC elements, with or without the onv prefix, are removed before the new
            // one is appended. The profile then holds at most one VEC and keeps its other
            // elements.
            List<XmlElement> lstElems = new List<XmlElement>(normetorProfile.Extension.Extension.Any ?? new XmlElement[0]);

            //Remove existing VideoEncoder elem
            lstElems.RemoveAll(xmlElement => xmlElement.IsVecElement());

            //Serialize and add VEC elem
            lstElems.Add(vec.ToXmlElement());

            //Insert array back
            normetorProfile.Extension.Extension.Any = lstElems.ToArray();
        }

        //Gets vec. from normetor profile
        public static NormetorMedia.NormetorVideoEncoderConfiguration GetVideoEncoderConfiguration(this Profile normetorProfile)
        {
            // Returns null when no VEC element is present, or when deserialization fails inside
            // CastNormetorVEC.
            if (!normetorProfile.IsNormetorVECSet())
            {
                return null;
            }

            // If several VEC elements exist, only the first one is read.
            return
                normetorProfile.Extension.Extension.Any.FirstOrDefault(xmlElement => xmlElement.IsVecElement()).CastNormetorVEC();
        }

        /// <summary>
        /// True only if both extension layers exist and Any contains an element named as a VEC.
        /// </summary>
        public static bool IsNormetorVECSet(this Profile profile)
        {
            bool vec = false;

            if (profile.IsExtensionsSet() && profile.Extension.Extension.Any != null)
            {
                vec = (profile.Extension.Extension.Any).Any(xmlElement => xmlElement.IsVecElement());
            }

            return vec;
        }

        /// <summary>
        /// Checks if this argument is an normetor VEC
        /// </summary>
        public static bool IsVecElement(this XmlElement xmlElement)
        {
            // Matches by element name only: the bare name or the onv-prefixed name; other prefixes
            // are not recognized.
            return (xmlElement.Name.Equals("NormetorVideoEncoderConfiguration") ||
                    xmlElement.Name.Equals("onv:NormetorVideoEncoderConfiguration"));
        }

        //Cast Element to Vec. Cast should succed. 
        public static NormetorMedia.NormetorVideoEncoderConfiguration CastNormetorVEC(this XmlElement xmlElement)
        {
            // Returns null if deserialization throws, because the exception is caught and ignored.
            NormetorMedia.NormetorVideoEncoderConfiguration vecFinal = null;

            try
            {
                // The onv prefix and the xsi:type text are removed first so that the root element
                // matches the name m_vecSerializer expects.
                using (StringReader sReader =
                    new StringReader(
                        xmlElement.OuterXml.Replace("onv:NormetorVideoEncoderConfiguration",
                            "NormetorVideoEncoderConfiguration")
                                  .Replace("xsi:type=\"NormetorVideoEncoderConfiguration\"", "")))
                {
                    vecFinal = m_vecSerializer.Deserialize(sReader) as NormetorMedia.NormetorVideoEncoderConfiguration;
                }
            }
            catch (Exception)
            {
            }

            return vecFinal;
        }

        //Serializes the specified normetorVideoEncoderConfiguration object as XmlElement with custom name
        public static XmlElement ToXmlElement(this NormetorMedia.NormetorVideoEncoderConfiguration vec)
        {
            // AnyAttr is cleared on the caller's object itself, not on a copy, before it is
            // serialized.
            vec.AnyAttr = null;

            StringBuilder sb = new StringBuilder();

            using (StringWriter sWriter = new StringWriter(sb))
            {
                m_vecSerializer.Serialize(sWriter, vec);

                XmlDocument doc = new XmlDocument();
                // The serialized text is parsed again, so the returned element belongs to a new
                // XmlDocument and not to the profile's existing elements.
                doc.LoadXml(sb.ToString());
                return doc.DocumentElement;
            }
        }
        #endregion

        //Serializes NormetorWindowConfiguration and sets it as onv:Extension elem for profile
        #region VAC

        static XmlSerializer m_vacSerializer
            = new XmlSerializer(typeof(NormetorVideoAnalytics.NormetorWindowConfiguration));

        /// <summary>
        /// Unlike SetVideoEncoderConfiguration, existing VAC elements are not removed, so each call
        /// appends another one, even if its token is the same.
        /// </summary>
        public static void AddVideoAnalyticsConfiguration(this Profile normetorProfile,
            NormetorVideoAnalytics.NormetorWindowConfiguration vac)
        {
            if (!normetorProfile.IsExtensionsSet())
            {
                normetorProfile.Extension = new ProfileExtension()
                {
                    Extension = new ProfileExtension2()
                };
            }

            List<XmlElement> lstElems = new List<XmlElement>(normetorProfile.Extension.Extension.Any ?? new XmlElement[0]);

            //Serialize and add VAC elem
            lstElems.Add(vac.ToXmlElement());

            //Insert array back
            normetorProfile.Extension.Extension.Any = new List<XmlElement>(lstElems).ToArray();
        }

        /// <summary>
        /// True if any extension element has a VAC name; null entries are skipped.
        /// </summary>
        public static bool ContainsVAC(this Profile normetorProfile)
        {
            if (!normetorProfile.IsExtensionsSet())
            {
                return false;
            }

            return new List<XmlElement>(normetorProfile.Extension.Extension.Any ?? new XmlElement[0])
                .Any(elem => (elem != null) && elem.IsVacElement());
        }

        /// <summary>
        /// Determines if profile contains a VAC with the given token
        /// </summary>
        /// <param name="normetorProfile"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static bool ContainsVAC(this Profile normetorProfile, string token)
        {
            if (!normetorProfile.IsExtensionsSet())
            {
                return false;
            }

            // Each VAC element is deserialized to compare tokens. Elements that fail to
            // deserialize become null and are passed over.
            return
                new List<XmlElement>(normetorProfile.Extension.Extension.Any ?? new XmlElement[0])
                    .Where(elem => (elem != null) && elem.IsVacElement())
                    .Select(elem => elem.CastNormetorVAC())
                    .Any(elem => (elem != null) && elem.token == token);
        }

        /// <summary>
        /// Returns an empty array when the extension layers are missing. An entry is null where a
        /// VAC element failed to deserialize.
        /// </summary>
        public static NormetorVideoAnalytics.NormetorWindowConfiguration[] GetVideoAnalyticsConfigurations(
            this Profile normetorProfile)
        {
            var retAcc = new List<NormetorVideoAnalytics.NormetorWindowConfiguration>();

            if (!normetorProfile.IsExtensionsSet())
            {
                return retAcc.ToArray();
            }

            //Append filter results
            retAcc.InsertRange(0,
                (normetorProfile.Extension.Extension.Any ?? new XmlElement[0]).Where(xmlElement => xmlElement.IsVacElement())
                    .Select(e => e.CastNormetorVAC()));

            return retAcc.ToArray();
        }

        /// <summary>
        /// Checks if this argument is an normetor VAC
        /// </summary>
        public static bool IsVacElement(this XmlElement xmlElement)
        {
            // VAC elements are stored under the name NormetorVideoAnalyticsConfigurations.
            // ToXmlElement renames the serialized root to it, and CastNormetorVAC renames it back.
            return (xmlElement.Name.Equals("NormetorVideoAnalyticsConfigurations") ||
                    xmlElement.Name.Equals("onv:NormetorVideoAnalyticsConfigurations"));
        }

        //Cast Element to Vac. Cast should succed. 
        public static NormetorVideoAnalytics.NormetorWindowConfiguration CastNormetorVAC(this XmlElement xmlElement)
        {
            // Reverses the renaming done by ToXmlElement, so the serializer sees its own root name
            // again; any failure returns null.
            NormetorVideoAnalytics.NormetorWindowConfiguration vacFinal = null;

            try
            {
                // The replacements act on the whole outer XML text, so the name is also changed
                // wherever it appears inside nested names or values.
                using (StringReader sReader =
                    new StringReader(
                        xmlElement.OuterXml.Replace("NormetorVideoAnalyticsConfigurations",
                            "NormetorWindowConfiguration")
                                  .Replace("onv:NormetorWindowConfiguration",
                                      "NormetorWindowConfiguration")
                                  .Replace("xsi:type=\"NormetorVideoAnalyticsConfigurations\"", "")))
                {
                    vacFinal =
                        m_vacSerializer.Deserialize(sReader) as NormetorVideoAnalytics.NormetorWindowConfiguration;
                }
            }
            catch (Exception)
            {
            }

            return vacFinal;
        }

        //Serializes the specified NormetorVideoAnalyticsConfigurations object as XmlElement with custom name
        public static XmlElement ToXmlElement(this NormetorVideoAnalytics.NormetorWindowConfiguration vac)
        {
            StringBuilder sb = new StringBuilder();

            using (StringWriter sWriter = new StringWriter(sb))
            {
                m_vacSerializer.Serialize(sWriter, vac);
                // Every occurrence of the type name in the serialized text is renamed, not only
                // the root, so that IsVacElement can tell these elements from others.
                sb.Replace("NormetorWindowConfiguration", "NormetorVideoAnalyticsConfigurations");

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());
                return doc.DocumentElement;
            }
        }
        #endregion

        /// <summary>
        /// True only when both nested extension layers exist; their Any array may still be null.
        /// </summary>
        public static bool IsExtensionsSet(this Profile profile)
        {
            return profile.Extension != null && profile.Extension.Extension != null;
        }

        //Fills the profile extension with the default streaming parameters
        public static void SetDefaultParameters(this ProfileExtension2 ext)
        {
            // Replaces ext.Any as a whole, so any VEC or VAC elements already in it are lost.
            // Callers run this only when Any is null or the layers were just created.
            List<XmlElement> lstElems = new List<XmlElement>();
            XmlDocument doc = new XmlDocument();

            var defaults = new[]
            {
                new KeyValuePair<string, string>("onv:ProfileEnabled", "true"),
                new KeyValuePair<string, string>(PeriodTimeElementName, DefaultPeriodTime.ToString()),
                new KeyValuePair<string, string>("onv:DurationTime", "-2"),
                new KeyValuePair<string, string>("onv:OffsetTime", "0"),
                new KeyValuePair<string, string>("onv:SubSample", "0"),
                new KeyValuePair<string, string>("onv:ExternalEnable0", "false"),
                new KeyValuePair<string, string>("onv:AutoEnabled", "true"),
            };

            try
            {
                foreach (var pair in defaults)
                {
                    // The prefixed name together with the ONVIF namespace produces elements named
                    // "onv:...", which GetFPS and SetFPS match by name.
                    XmlElement element = doc.CreateElement(pair.Key, OnvifSchemaNamespace);
                    element.InnerText = pair.Value;
                    lstElems.Add(element);
                }

                // If creating an element throws, the exception is swallowed and ext.Any stays as
                // it was.
                ext.Any = lstElems.ToArray();
            }
            catch (Exception)
            {
            }
        }

        //Frame rate is kept as a period time in microseconds
        public static int GetFPS(this ProfileExtension2 ext)
        {
            // Returns 0 when Any is null, or when PeriodTime is missing or is not an integer.
            int fps = 0;

            if (ext.Any != null)
            {
                XmlElement periodElement = ext.Any.FirstOrDefault(element => element.Name == PeriodTimeElementName);
                int periodTime;
                if (periodElement != null && int.TryParse(periodElement.InnerText, out periodTime))
                {
                    // The period is in microseconds: 40000 → 40 ms → 1000/40 = 25 fps, truncated
                    // to an integer.
                    fps = (int)(1000f / (periodTime / 1000f));
                }
            }

            return fps;
        }

        /// <summary>
        /// Converts fps to a period in microseconds and stores it in the PeriodTime element,
        /// creating that element if needed.
        /// </summary>
        public static void SetFPS(this ProfileExtension2 ext, int fps)
        {
            // Default elements are filled in only when Any is null, and they already include a
            // PeriodTime element.
            if (ext.Any == null)
            {
                ext.SetDefaultParameters();
            }

            XmlElement periodElement = ext.Any.FirstOrDefault(element => element.Name == PeriodTimeElementName);

            if (periodElement == null)
            {
                // If Any exists but has no PeriodTime, one is appended and the other elements are
                // kept.
                List<XmlElement> lstElems = new List<XmlElement>(ext.Any);
                XmlDocument doc = new XmlDocument();
                try
                {
                    periodElement = doc.CreateElement(PeriodTimeElementName, OnvifSchemaNamespace);
                    lstElems.Add(periodElement);
                    ext.Any = lstElems.ToArray();
                }
                catch (Exception)
                {
                    // If the new element cannot be created, the method returns without storing the
                    // period.
                    return;
                }
            }

            // An fps of 0 stores the 40000 µs default, which reads back as 25 fps.
            int periodTime = DefaultPeriodTime;
            if (fps != 0)
            {
                // Example: 30 fps gives 1000/30*1000 ≈ 33333.3, stored as 33333; GetFPS turns that
                // back into 1000/33.333 → 30.
                periodTime = (int)(1000f / fps * 1000f);
            }

            periodElement.InnerText = periodTime.ToString();
        }

        /// <summary>
        /// Returns 0 when the profile has no extension layers.
        /// </summary>
        public static int GetFPS(this Profile profile)
        {
            int fps = 0;

            if (profile.IsExtensionsSet())
            {
                fps = profile.Extension.Extension.GetFPS();
            }

            return fps;
        }

        /// <summary>
        /// Creates only the layers that are missing and seeds the defaults before writing the
        /// period.
        /// </summary>
        public static void SetFPS(this Profile profile, int fps)
        {
            if (!profile.IsExtensionsSet())
            {
                profile.Extension = profile.Extension ?? new ProfileExtension();
                profile.Extension.Extension = profile.Extension.Extension ?? new ProfileExtension2();
                profile.Extension.Extension.SetDefaultParameters();
            }

            profile.Extension.Extension.SetFPS(fps);
        }

        /// <summary>
        /// Performs full deep copy of a vide encoder configuration, that is, it copies all the values and trees that the config contains.
        /// 
        /// The implementation guaranties that, all not referenced trees would be also copied
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public static NormetorMedia.NormetorVideoEncoderConfiguration PartialDeepCopy(this NormetorMedia.NormetorVideoEncoderConfiguration original)
        {
            // Resolution, RateControl and the JPEG2000 settings with their Scale and Translate get
            // new objects. Any, AnyAttr and Multicast are shared with the original.
            NormetorMedia.NormetorVideoEncoderConfiguration copy = new NormetorMedia.NormetorVideoEncoderConfiguration();
            copy.Any = original.Any;
            copy.AnyAttr = original.AnyAttr;
            copy.Multicast = original.Multicast; // MulticastConfiguration is immutable
            copy.Encoding = original.Encoding;
            copy.Name = original.Name;
            copy.Quality = original.Quality;
            copy.SessionTimeout = original.SessionTimeout;           
            copy.token = original.token;
            copy.UseCount = original.UseCount;

            // A null RateControl, Resolution or JPEG2000EncoderSettings stays null in the copy.
            if (original.RateControl != null)
            {
                copy.RateControl = new VideoRateControl();
                copy.RateControl.BitrateLimit = original.RateControl.BitrateLimit;
                copy.RateControl.EncodingInterval = original.RateControl.EncodingInterval;
                copy.RateControl.FrameRateLimit = original.RateControl.FrameRateLimit;
            }

            if (original.Resolution != null)
            {
                copy.Resolution = new VideoResolution();
                copy.Resolution.Height = original.Resolution.Height;
                copy.Resolution.Width = original.Resolution.Width;
            }

            if (original.JPEG2000EncoderSettings != null)
            {
                copy.JPEG2000EncoderSettings = new NormetorMedia.JPEG2000EncoderSettings();
                copy.JPEG2000EncoderSettings.DropOfFramesAllowed = original.JPEG2000EncoderSettings.DropOfFramesAllowed;

                if (original.JPEG2000EncoderSettings.Scale != null)
                {
                    copy.JPEG2000EncoderSettings.Scale = new Vector();
                    copy.JPEG2000EncoderSettings.Scale.x = original.JPEG2000EncoderSettings.Scale.x;
                    copy.JPEG2000EncoderSettings.Scale.xSpecified = original.JPEG2000EncoderSettings.Scale.xSpecified;
                    copy.JPEG2000EncoderSettings.Scale.y = original.JPEG2000EncoderSettings.Scale.y;
                    copy.JPEG2000EncoderSettings.Scale.ySpecified = original.JPEG2000EncoderSettings.Scale.ySpecified;                    
                }

                if (original.JPEG2000EncoderSettings.Translate != null)
                {
                    copy.JPEG2000EncoderSettings.Translate = new Vector();
                    copy.JPEG2000EncoderSettings.Translate.x = original.JPEG2000EncoderSettings.Translate.x;
                    copy.JPEG2000EncoderSettings.Translate.xSpecified = original.JPEG2000EncoderSettings.Translate.xSpecified;
                    copy.JPEG2000EncoderSettings.Translate.y = original.JPEG2000EncoderSettings.Translate.y;
                    copy.JPEG2000EncoderSettings.Translate.ySpecified = original.JPEG2000EncoderSettings.Translate.ySpecified;                    
                }
            }         

            return copy;
        }


        /// <summary>
        /// Changes vec in place so that its quality and resolution fit the device options.
        /// </summary>
        public static void CapVECAccordingToVECOptions(NormetorMedia.NormetorVideoEncoderConfigurationOptions veco, ref NormetorMedia.NormetorVideoEncoderConfiguration vec)
        {
            if (veco.QualityRange != null)
            {
                if (vec.Quality > veco.QualityRange.Max || vec.Quality < veco.QualityRange.Min)
                {
                    // Clamps into the range: with Min 1, Max 10 and quality 50, the result is 10.
                    vec.Quality = Math.Min(veco.QualityRange.Max, Math.Max(veco.QualityRange.Min, vec.Quality));
                }
            }

            VideoResolution[] availableResolutions = null;

            NormetorMedia.NormetorVideoEncoding accType = vec.Encoding;
            // Only JPEG2000 with options present supplies candidate resolutions; otherwise null is
            // passed on.
            if (accType == NormetorMedia.NormetorVideoEncoding.JPEG2000 && veco.JPEG2000 != null)
            {
                availableResolutions = veco.JPEG2000.ResolutionsAvailable;
            }

            // vec.Resolution is replaced only when GetNearestResolution returns a non-null value;
            // otherwise it stays as it was.
            var newResolution = OnvifMediaHelpers.GetNearestResolution(vec.Resolution, availableResolutions);
            if (newResolution != null)
            {
                vec.Resolution = newResolution;
            }
        }
    }
}
