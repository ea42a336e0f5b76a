/*
 * Renders the dewarped view on the GPU by feeding a pixel shader with the values of a DewarpData
 * object. Each value lives in a dependency property tied to one shader register, so setting or
 * animating the property updates the shader. The constructor loads the shared shader, pushes
 * initial register values, then applies the first DewarpData through SetDewarpData. Later calls to
 * SetDewarpData animate rotation and zoom over 150 ms from the currently shown values, while size,
 * center, lambda offset and lens profile change at once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace Telvonex.Dewarp.Private
{
    internal class DewarpEffect : ShaderEffect
    {
        /// <summary>
        /// Start value for the first zoom animation, used only when no positive tangent of field of
        /// view has been set yet; its tangent is taken in GetZoomAnimation.
        /// </summary>
        const double AnimateFromFieldOfView = 0.8490790955648089;
        /// <summary>
        /// Equals 3π/2 radians; it is used only in GetNewPanStartPoint.
        /// </summary>
        const double TwoHundredSeventyDegrees = 4.71238898038469;
        /// <summary>
        /// Share of each 150 ms animation spent speeding up and slowing down; together they add up
        /// to 1.0, so no part of the animation runs at constant speed.
        /// </summary>
        const double AnimationAccelerationRatio = 0.1;
        const double AnimationDecelerationRatio = 0.9;
        
        static readonly Uri DewarpEffectPackUri = new Uri("pack://application:,,,/Telvonex.Dewarp;component/ShaderEffect/DewarpEffect.ps");

        /// <summary>
        /// A single PixelShader, loaded from the compiled shader resource at the pack URI, is
        /// shared by every DewarpEffect instance.
        /// </summary>
        static readonly PixelShader Shader =
            new PixelShader()
            {
                UriSource = DewarpEffectPackUri,
            };

        /// <summary>
        /// The input brush is bound to sampler register 0 and read with bilinear filtering.
        /// </summary>
        static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(DewarpEffect), 0, SamplingMode.Bilinear);

        /// <summary>
        /// Each property below copies its value into the shader constant register given to
        /// PixelShaderConstantCallback (0 to 5), so these register numbers must match the ones the
        /// shader reads.
        /// </summary>
        static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size",
        typeof(Size),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(0)));

        static readonly DependencyProperty TangentOfFieldOfViewProperty = DependencyProperty.Register("TangentOfFieldOfView",
        typeof(double),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(1)));

        static readonly DependencyProperty LambdaOffsetProperty = DependencyProperty.Register("LambdaOffset",
        typeof(double),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(2)));

        static readonly DependencyProperty ImageCenterProperty = DependencyProperty.Register("ImageCenter",
        typeof(Point),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(3)));

        static readonly DependencyProperty RotationDataProperty = DependencyProperty.Register("RotationData",
        typeof(Vector3D),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(4)));

        static readonly DependencyProperty LensProfileProperty = DependencyProperty.Register("LensProfile",
        typeof(Vector3D),
        typeof(DewarpEffect),
        new UIPropertyMetadata(PixelShaderConstantCallback(5)));

        /// <summary>
        /// Initializes a new instance of the <see cref="DewarpEffect" /> class.
        /// </summary>
        public DewarpEffect(DewarpData dewarpData)
        {
            this.PixelShader = Shader;

            // Pushes the current values to the shader so every register is filled before the first
            // render; SetDewarpData then overwrites them with real data.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(SizeProperty);
            UpdateShaderValue(RotationDataProperty);
            UpdateShaderValue(TangentOfFieldOfViewProperty);
            UpdateShaderValue(LambdaOffsetProperty);
            UpdateShaderValue(ImageCenterProperty);
            UpdateShaderValue(LensProfileProperty);


            SetDewarpData(dewarpData);
        }

        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        /// <value>The input.</value>
        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }

        /// <summary>
        /// These read through GetValue, so while an animation runs they return the animated value,
        /// and a new animation starts from what is on screen.
        /// </summary>
        Vector3D RotationData { get { return (Vector3D)GetValue(RotationDataProperty); } }
        double TangentOfFieldOfView { get { return (double)GetValue(TangentOfFieldOfViewProperty); } }
        

        internal void SetDewarpData(DewarpData newDewarpData)
        {
            // A zero vector is taken to mean no rotation has been applied yet, so the first data
            // snaps into place without animating; a rotation of exactly zero takes the same path.
            if (RotationData == default(Vector3D))
            {
                SetValue(RotationDataProperty, newDewarpData.RotationData);
            }
            else
            {
                BeginAnimation(RotationDataProperty, GetPanTiltAnimation(newDewarpData.RotationData));
            }
            // Zoom is always animated; on the first call GetZoomAnimation starts from its fallback
            // value because the tangent is still 0.
            BeginAnimation(TangentOfFieldOfViewProperty, GetZoomAnimation(newDewarpData.TangentOfFieldOfView));

            // These values are set at once and are not animated.
            SetValue(ImageCenterProperty, newDewarpData.ImageCenter);
            SetValue(SizeProperty, newDewarpData.ImageSize);
            SetValue(LambdaOffsetProperty, newDewarpData.LambdaOffset);
            SetValue(LensProfileProperty, newDewarpData.LensProfile);
        }

        DoubleAnimation GetZoomAnimation(double newTangentOfFieldOfView)
        {
            var zoomAnimation =
                new DoubleAnimation(
                    TangentOfFieldOfView <= 0 ? Math.Tan(AnimateFromFieldOfView) : TangentOfFieldOfView,
                    newTangentOfFieldOfView,
                    new Duration(TimeSpan.FromMilliseconds(150)))
                {
                    AccelerationRatio = AnimationAccelerationRatio,
                    DecelerationRatio = AnimationDecelerationRatio
                };

            // Frozen so the animation cannot change after it is handed to BeginAnimation.
            zoomAnimation.Freeze();

            return zoomAnimation;
        }

        Vector3DAnimation GetPanTiltAnimation(Vector3D newRotationData)
        {
            var fromValue = RotationData;

            // When the pan (Z) changes by more than π, animating straight from the old value would
            // sweep the long way round, so a shifted start point is used instead.
            if (newRotationData.Z - RotationData.Z > Math.PI || RotationData.Z - newRotationData.Z > Math.PI)
            {
                // The replacement start value also sets the X rotation to 0 while keeping the
                // current Y.
                fromValue = new Vector3D(0, RotationData.Y, GetNewPanStartPoint(newRotationData.Z));
            }

            var panTiltAnimation =
                new Vector3DAnimation(
                    fromValue,
                    newRotationData,
                    new Duration(TimeSpan.FromMilliseconds(150)))
                {
                    AccelerationRatio = AnimationAccelerationRatio,
                    DecelerationRatio = AnimationDecelerationRatio
                };

            panTiltAnimation.Freeze();

            return panTiltAnimation;
        }

        /// <summary>
        /// Example with current Z = -1 and newPan = 4: the counterclockwise start is 4 - 1 + 4.712
        /// = 7.712, which lies more than π beyond newPan, so 4 - 1 + π/2 ≈ 4.571 is returned. With
        /// Z = 4 and newPan = -1: the clockwise start is 1.429, and 1.429 + 4 exceeds 4.712, so -1
        /// + 4 - 4.712 = -1.712 is returned.
        /// </summary>
        double GetNewPanStartPoint(double newPan)
        {
            if (RotationData.Z < 0)
            {
                var startPointCounterClockwise = newPan + RotationData.Z + TwoHundredSeventyDegrees;
                
                if (startPointCounterClockwise - newPan > Math.PI)
                {
                    return newPan + RotationData.Z + Math.PI/2;
                }
                return startPointCounterClockwise;
            }

            var startPointClockwise = newPan + RotationData.Z - Math.PI / 2;
            
            if (startPointClockwise + RotationData.Z > TwoHundredSeventyDegrees)
            {
                return newPan + RotationData.Z - TwoHundredSeventyDegrees;
            }
            return startPointClockwise;
        }
    }
}
